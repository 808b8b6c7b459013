namespace MyExams.Views.GlobalBanner
{
    /// <summary>
    /// The timetable's group banner as its XAML names it.
    /// </summary>
    public class CountdownBannerView : ContentView
    {
    }
}
