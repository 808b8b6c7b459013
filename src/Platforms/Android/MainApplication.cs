/*
 * Android's application class for the app: Android creates it through the runtime constructor,
 * CreateMauiApp builds the app through MauiProgram, and OnCreate then starts crash reporting.
 */
using Android.App;
using Android.Runtime;

namespace MyExams;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

    public override void OnCreate()
    {
        base.OnCreate();
        // Crash reporting starts once, when Android creates the app's process.
        MyExams.Services.CrashLogger.Initialize();
        Platforms.Android.AndroidCrashHandler.Initialize();
    }
}
