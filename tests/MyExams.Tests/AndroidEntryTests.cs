using Activity = Android.App.Activity;
using Result = Android.App.Result;
using Android.Content;
using Android.StandIn;
using Microsoft.AppCenter.Crashes;
using MyExams.MAUI.Platforms.Android;
using Newtonsoft.Json.Linq;

namespace MyExams.Tests;

public class AndroidEntryTests
{
    /// <summary>
    /// The intent names ExportActivity by package and class, so only the action string varies
    /// between the accepted call and the cancelled one.
    /// </summary>
    static Activity StartExport(string action) =>
        Phone.StartActivity(new Intent(action).SetClassName("com.pelrorio.myexams", "com.pelrorio.myexams.ExportActivity"));

    [Fact]
    public void ExportActivity_ReturnsTheExamsGroupedBySubject_AndCancelsAnyOtherAction()
    {
        Device.Launch();
        TimetableTests.AddCustom("Art", "Higher", new DateTime(2027, 5, 20));
        TimetableTests.AddCustom("Art", "National 5", new DateTime(2027, 5, 21));
        TimetableTests.AddCustom("Biology", "Higher", new DateTime(2027, 5, 12));

        var export = StartExport("com.pelrorio.myexams.ExportActivity");
        Assert.True(export.IsFinishing);
        Assert.Equal(Result.Ok, export.ResultCode);
        // DateParseHandling.None keeps "date" as the raw JSON string; without it Newtonsoft parses
        // it into a DateTime, and the string read on the last assertion would be a reformatted
        // value.
        var subjects = Newtonsoft.Json.JsonConvert.DeserializeObject<JArray>(export.ResultData!.GetStringExtra("exams")!, new Newtonsoft.Json.JsonSerializerSettings { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })!;
        // Biology is expected first although Art was added first and sorts first alphabetically;
        // Biology's exam on 12 May is earlier than Art's on 20 and 21 May.
        Assert.Equal(new[] { "Biology", "Art" }, subjects.Select(s => (string)s["subjectName"]!));
        // The exam names are expected with a trailing space, such as "Higher ".
        Assert.Equal(new[] { "Higher ", "National 5 " }, subjects[1]["exams"]!.Select(e => (string)e["examName"]!));
        Assert.Equal("2027-05-20T00:00:00", (string)subjects[1]["exams"]![0]!["date"]!);

        var other = StartExport("com.example.OtherAction");
        Assert.Equal(Result.Canceled, other.ResultCode);
        Assert.Null(other.ResultData);
    }

    [Fact]
    public void AThrownViewCallback_ReachesAppCenterWithItsContext()
    {
        Device.Launch();
        // Errors recorded by earlier tests are skipped by this count.
        var before = Crashes.Errors.Count;
        Phone.OnUi(() =>
        {
            var shellView = (Android.Views.View)Device.Shell.Handler!.PlatformView!;
            shellView.KeyPress += (s, e) => throw new InvalidOperationException("key handler broke");
            shellView.RequestFocus();
        });
        Phone.PressKey(Android.Views.Keycode.Space);
        // Settle lets the key dispatch and the crash report finish before Errors is read.
        Phone.Settle();

        var error = Crashes.Errors.Skip(before).First(e => e.Exception.Message == "key handler broke");
        Assert.Equal("AndroidNativeException", error.Properties["Context"]);
        Assert.Equal("Android", error.Properties["Platform"]);
        Assert.Equal("1.0", error.Properties["Version"]);
    }

    [Fact]
    public void AnUnobservedTaskException_ReachesAppCenter()
    {
        Device.Launch();
        LoseAFailedTask();
        // An unobserved task exception is raised only once the faulted task is finalized, so the
        // loop forces collection up to ten times until the report shows up.
        for (int i = 0; i < 10 && !Crashes.Errors.Any(e => e.Properties["Context"] == "UnobservedTaskException"); i++)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        Assert.Contains(Crashes.Errors, e => e.Properties["Context"] == "UnobservedTaskException" && e.Exception.InnerException?.Message == "lost task");
    }

    /// <summary>
    /// NoInlining keeps the faulted task's references in their own frame, out of reach when the GC
    /// runs. Wait() blocks on the continuation rather than on the faulted task, so the fault stays
    /// unobserved.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static void LoseAFailedTask() => Task.Run(() => throw new InvalidOperationException("lost task")).ContinueWith(_ => { }).Wait();

    [Fact]
    public void RecreateActivity_BuildsANewWindowWithTheSavedTheme()
    {
        Device.Launch();
        // The window is captured before recreation so the test can show that a new one replaces
        // it.
        var window = Phone.OnUi(() => Application.Current!.Windows.Last());
        Phone.OnUi(() => Preferences.Default.Set("theme", "dark"));
        Device.Do(AppRestarter.RecreateActivity);

        Assert.NotSame(window, Phone.OnUi(() => Application.Current!.Windows.Last()));
        // Single shows the old window is removed, not kept beside the new one.
        Assert.Single(Phone.OnUi(() => Application.Current!.Windows));
        Assert.Equal(AppTheme.Dark, Phone.OnUi(() => Application.Current!.RequestedTheme));
        Assert.IsType<MyExams.Views.HomePage>(Device.Page);
    }
}
