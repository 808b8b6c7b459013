/*
 * Shows a popup with a help label, a subject search box, a result list and a Close button. Each
 * text change fetches the exam list from DataStore again and shows the exams whose subject
 * matches. Picking a result broadcasts a LookupExamDetailsMessage on the default
 * WeakReferenceMessenger and then closes the popup. Close does the same without the message. Pop
 * awaits CloseAsync before raising Popped.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using MyExams.Messages;
using MyExams.Models.Entities;
using MyExams.Services;

namespace MyExams.Views
{
    /// <summary>
    /// The timetable's help: says what the page does, and looks up a Qualifications Scotland exam by
    /// subject, sending LookupExamDetailsMessage for the one picked.
    /// </summary>
    public class PopupTimetable : Popup
    {
        readonly ListView _results = new ListView { AutomationId = "LookupResults" };

        /// <summary>
        /// Raised only after the popup has finished closing, whether by Close or by picking a
        /// result.
        /// </summary>
        public event EventHandler? Popped;

        public PopupTimetable()
        {
            var search = new Entry { Placeholder = "Look up a subject", AutomationId = "LookupEntry" };
            search.TextChanged += async (s, e) => await Search(e.NewTextValue);
            _results.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, nameof(Exam.subject));
                cell.SetBinding(TextCell.DetailProperty, new MultiBinding
                {
                    Bindings = { new Binding(nameof(Exam.qualification)), new Binding(nameof(Exam.paper)), new Binding(nameof(Exam.DayStr)) },
                    StringFormat = "{0} {1}, {2}"
                });
                return cell;
            });
            _results.ItemSelected += OnExamSelected;
            var close = new Button { Text = "Close", AutomationId = "LookupClose" };
            close.Clicked += async (s, e) => await Pop();

            Content = new VerticalStackLayout
            {
                Padding = 16,
                Spacing = 8,
                Children =
                {
                    new Label { Text = "Your timetable lists your exams grouped by qualification. Use + to add Qualifications Scotland or custom exams, the order button to sort them, and the edit button to delete them." },
                    search,
                    _results,
                    close
                }
            };
        }

        async Task Search(string? subject)
        {
            var exams = await ServiceHelper.GetService<DataStore>().GetSqaExams();
            // Unlike the add-exam page, a blank or whitespace search gives an empty list here, so
            // results appear only once something is typed.
            _results.ItemsSource = string.IsNullOrWhiteSpace(subject)
                ? new List<Exam>()
                : exams.Where(exam => exam.SubjectMatches(subject)).ToList();
        }

        async void OnExamSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is not Exam exam)
                return;
            // Sent before Pop is awaited, so receivers get the exam while the popup is still open.
            WeakReferenceMessenger.Default.Send(new LookupExamDetailsMessage(exam));
            await Pop();
        }

        async Task Pop()
        {
            await CloseAsync();
            Popped?.Invoke(this, EventArgs.Empty);
        }
    }
}
