/*
 * A form that either creates an exam or edits one in place, then saves it through DataStore and
 * closes. The parameterless constructor builds the fields and the Save button. The Exam
 * constructor runs it first, then fills the fields and remembers the exam. That remembered exam
 * decides whether Save adds or updates. When the page is reached by route, the "type" query value
 * only sets the title.
 */
using MyExams.Models.Entities;
using MyExams.Services;

namespace MyExams.Views
{
    /// <summary>
    /// Adds a custom exam (route "newexam?type=custom") or edits an existing one.
    /// </summary>
    [QueryProperty(nameof(ExamType), "type")]
    public class NewEditExamFormPage : ContentPage
    {
        /// <summary>
        /// Null when adding. When editing, this is the same Exam object the caller holds, so saved
        /// changes show wherever that object is displayed.
        /// </summary>
        readonly Exam? _exam;
        readonly Entry _subject = new Entry { Placeholder = "Subject", AutomationId = "Subject" };
        readonly Entry _qualification = new Entry { Placeholder = "Qualification", AutomationId = "Qualification" };
        readonly Entry _paper = new Entry { Placeholder = "Paper", AutomationId = "Paper" };
        readonly DatePicker _day = new DatePicker { AutomationId = "Day" };
        /// <summary>
        /// New exams start at 09:00 and end at 10:00.
        /// </summary>
        readonly TimePicker _start = new TimePicker { Time = new TimeSpan(9, 0, 0), AutomationId = "Start" };
        readonly TimePicker _end = new TimePicker { Time = new TimeSpan(10, 0, 0), AutomationId = "End" };

        public NewEditExamFormPage()
        {
            Title = "Add Exam";
            var save = new Button { Text = "Save", AutomationId = "Save" };
            save.Clicked += OnSaveClicked;
            Content = new ScrollView
            {
                Content = new VerticalStackLayout { Padding = 16, Spacing = 8, Children = { _subject, _qualification, _paper, _day, _start, _end, save } }
            };
        }

        /// <summary>
        /// The parameterless constructor runs first to build the layout, and its "Add Exam" title
        /// is then replaced.
        /// </summary>
        public NewEditExamFormPage(Exam exam) : this()
        {
            _exam = exam;
            Title = "Edit Exam";
            _subject.Text = exam.subject;
            _qualification.Text = exam.qualification;
            _paper.Text = exam.paper;
            _day.Date = exam.Day;
            _start.Time = exam.StartTime;
            _end.Time = exam.EndTime;
        }

        public string? ExamType
        {
            // Set from the route's type query; any value other than "custom", null included, gives
            // the plain title.
            set => Title = value == "custom" ? "Add Custom Exam" : "Add Exam";
        }

        async void OnSaveClicked(object? sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_subject.Text))
            {
                await DisplayAlert("Subject missing", "Please enter a subject.", "OK");
                return;
            }
            // Equal times are rejected as well: 10:00 to 10:00 fails, while 10:00 to 10:01 passes.
            // An exam therefore cannot run past midnight.
            if (_end.Time <= _start.Time)
            {
                await DisplayAlert("Times", "The end time must be after the start time.", "OK");
                return;
            }

            // When editing, the fields are written into the original exam, which keeps its Id so
            // that UpdateExam can find it; a new exam gets its Id in AddExam.
            var exam = _exam ?? new Exam();
            exam.subject = _subject.Text.Trim();
            exam.qualification = _qualification.Text?.Trim() ?? "";
            exam.paper = _paper.Text?.Trim();
            // A picker may report no value. The date then falls back to today and the times to
            // midnight, and the date's time part is dropped.
            exam.Day = (_day.Date ?? DateTime.Today).Date;
            exam.StartTime = _start.Time ?? TimeSpan.Zero;
            exam.EndTime = _end.Time ?? TimeSpan.Zero;

            var dataStore = ServiceHelper.GetService<DataStore>();
            // The remembered exam alone decides between add and update, so saving an edited exam
            // never adds a second copy.
            if (_exam == null)
                dataStore.AddExam(exam);
            else
                dataStore.UpdateExam(exam);
            await Navigation.PopAsync();
        }
    }
}
