/*
 * Lets the user pick an exam from the list that DataStore's GetSqaExams returns and add a copy of
 * it to the timetable. Each time the page appears, it reloads that list into _exams and shows all
 * of it. Typing in the search bar re-filters the cached list without loading it again. Tapping a
 * row calls DataStore.TryAddCopy: on success the page pops itself off the navigation stack, and on
 * a duplicate it shows an alert and stays open.
 */
using MyExams.Models.Entities;
using MyExams.Services;

namespace MyExams.Views
{
    /// <summary>
    /// The Qualifications Scotland exam list, searched by subject; tapping an exam adds it to the timetable.
    /// </summary>
    public class NewElnorioExamPage : ContentPage
    {
        readonly ListView _list = new ListView { AutomationId = "SqaExams" };
        List<Exam> _exams = new List<Exam>();

        public NewElnorioExamPage()
        {
            Title = "Add Qualifications Scotland Exam";
            var search = new SearchBar { Placeholder = "Search by subject", AutomationId = "SqaSearch" };
            search.TextChanged += (s, e) => Filter(e.NewTextValue);
            _list.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, nameof(Exam.subject));
                cell.SetBinding(TextCell.DetailProperty, new MultiBinding
                {
                    Bindings = { new Binding(nameof(Exam.qualification)), new Binding(nameof(Exam.paper)), new Binding(nameof(Exam.DayStr)), new Binding(nameof(Exam.StartTimeEndTimeStr)) },
                    StringFormat = "{0} {1}, {2} {3}"
                });
                return cell;
            });
            _list.ItemSelected += OnExamSelected;
            Content = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }, Children = { search, _list } };
            // Without this the list would share row 0 with the search bar; row 1 is the star row,
            // which takes the remaining height.
            Grid.SetRow(_list, 1);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Filter(null) then shows the whole list, even if the search bar still holds text from
            // an earlier visit.
            _exams = await ServiceHelper.GetService<DataStore>().GetSqaExams();
            Filter(null);
        }

        void Filter(string? subject) => _list.ItemsSource = string.IsNullOrWhiteSpace(subject)
            ? _exams
            : _exams.Where(exam => exam.SubjectMatches(subject)).ToList();

        async void OnExamSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is not Exam exam)
                return;
            // Clearing the selection lets the same row be tapped again; it raises ItemSelected
            // once more with a null item, which the check above returns from.
            _list.SelectedItem = null;
            if (!ServiceHelper.GetService<DataStore>().TryAddCopy(exam))
            {
                await DisplayAlert("Already added", "This exam is already in your timetable.", "OK");
                return;
            }
            await Navigation.PopAsync();
        }
    }
}
