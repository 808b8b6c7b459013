/*
 * Shows one exam and either adds a copy of it to the timetable or opens the edit form on it. The
 * details text is rebuilt each time the page appears. The edit form changes this same Exam object,
 * so its edits show when the user comes back.
 */
using MyExams.Models.Entities;
using MyExams.Services;

namespace MyExams.Views
{
    /// <summary>
    /// One exam's details; in lookup mode it offers to add the exam, otherwise to edit it.
    /// </summary>
    public class ExamDetailsPage : ContentPage
    {
        readonly Exam _exam;
        readonly Label _details = new Label { AutomationId = "ExamDetails" };

        public ExamDetailsPage(Exam exam, bool lookupMode)
        {
            _exam = exam;
            Title = exam.subject;
            var action = new Button { Text = lookupMode ? "Add to timetable" : "Edit", AutomationId = "ExamDetailsAction" };
            // The mode is fixed at construction, and only the matching handler is attached.
            action.Clicked += lookupMode ? OnAddClicked : OnEditClicked;
            Content = new VerticalStackLayout { Padding = 16, Spacing = 12, Children = { _details, action } };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _details.Text = $"{_exam.subject}\n{_exam.qualification} {_exam.paper}\n{_exam.DayStr}\n{_exam.StartTimeEndTimeStr}";
        }

        async void OnAddClicked(object? sender, EventArgs e)
        {
            // TryAddCopy refuses an exam whose sitting is already stored. The page then stays open
            // after the alert, and it closes only after a successful add.
            if (!ServiceHelper.GetService<DataStore>().TryAddCopy(_exam))
            {
                await DisplayAlert("Already added", "This exam is already in your timetable.", "OK");
                return;
            }
            await Navigation.PopAsync();
        }

        async void OnEditClicked(object? sender, EventArgs e) => await Navigation.PushAsync(new NewEditExamFormPage(_exam));
    }
}
