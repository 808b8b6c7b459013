/*
 * Shows the app's name, version and build, read from AppInfo once when the page is built.
 */
namespace MyExams.Views
{
    public class AboutPage : ContentPage
    {
        public AboutPage()
        {
            Title = "About";
            Content = new VerticalStackLayout
            {
                Padding = 16,
                Children = { new Label { Text = $"{AppInfo.Current.Name}\nVersion {AppInfo.Current.VersionString} ({AppInfo.Current.BuildString})", AutomationId = "AboutText" } }
            };
        }
    }
}
