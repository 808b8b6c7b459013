/*
 * Builds a plain-text copy of the stored timetable and passes it to the platform share sheet; when
 * there are no exams, it shows an alert instead.
 */
using MyExams.Services;

namespace MyExams.Views
{
    /// <summary>
    /// Shares the timetable as text, one line an exam.
    /// </summary>
    public class ExportPage : ContentPage
    {
        public ExportPage()
        {
            Title = "Export";
            var share = new Button { Text = "Share my timetable", AutomationId = "ExportShare" };
            share.Clicked += OnShareClicked;
            Content = new VerticalStackLayout
            {
                Padding = 16,
                Spacing = 12,
                Children = { new Label { Text = "Share your exam timetable with another app, as text." }, share }
            };
        }

        async void OnShareClicked(object? sender, EventArgs e)
        {
            // Exams come already ordered by day and start time, so the shared lines follow the
            // timetable's order.
            var exams = ServiceHelper.GetService<DataStore>().GetTimetableItems();
            if (exams.Count == 0)
            {
                await DisplayAlert("Export", "You have no exams to export.", "OK");
                return;
            }
            // Each line reads subject - qualification paper - day - times, e.g. "Maths - N5 P1 -
            // Mon 5 May - 09:00 - 10:30"; a missing paper leaves an extra space.
            var lines = exams.Select(exam => $"{exam.subject} - {exam.qualification} {exam.paper} - {exam.DayStr} - {exam.StartTimeEndTimeStr}");
            await Share.Default.RequestAsync(new ShareTextRequest { Title = "My exam timetable", Text = string.Join(Environment.NewLine, lines) });
        }
    }
}
