// Does the Android OS's part in starting MyExams on the stand-in device, and no more: creates the
// application, calls its OnCreate, starts the launcher activity, then prints what the first screen shows.
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Microsoft.Maui.Controls;
using MyExams;
using MyExams.Models;

var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();
Phone.StartActivity(new Intent(application, typeof(MainActivity)));

Phone.OnUi(() =>
{
    var shell = (Shell)Application.Current!.Windows[0].Page!;
    Console.WriteLine("Menu:");
    foreach (var row in ((Element)shell.FlyoutContent).GetVisualTreeDescendants().OfType<Button>())
        Console.WriteLine($"  {row.Text}");
    Console.WriteLine($"{shell.CurrentPage.Title}:");
    foreach (HomepageMenuItem item in shell.CurrentPage.FindByName<ListView>("HomepageListView").ItemsSource)
        Console.WriteLine($"  {item.Title}: {item.Content}");
});
