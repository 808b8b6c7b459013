using CommunityToolkit.Maui;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Mopups.Hosting;
using MyExams.Services;
using MyExams.ViewModels;

namespace MyExams;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureMopups();

        builder.Services.AddSingleton<DataStore>();
        builder.Services.AddSingleton<FirebaseEventTracker>();
#if ANDROID
        builder.Services.AddSingleton<IKeyboardDetectionService, MyExams.Platforms.Android.KeyboardDetectionService>();
#endif
        builder.Services.AddTransient<HomeViewModel>();
        builder.Services.AddTransient<GuideViewModel>();
        builder.Services.AddTransient<TimetableViewModel>();

        AppCenter.Start(Constants.APP_CENTER_SECRET, typeof(Analytics), typeof(Crashes));

        return builder.Build();
    }
}
