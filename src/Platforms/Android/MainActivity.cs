/*
 * Declares the Android activity that launches the app and hosts its MAUI pages; the configuration
 * changes listed are handled without restarting the activity.
 */
using Android.App;
using Android.Content.PM;

namespace MyExams;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
