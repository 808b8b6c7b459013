using Android.Content;
using Android.Runtime;
using Android.StandIn;
using MyExams;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyExams.Tests;

/// <summary>
/// Starts the app on the stand-in device as Android does, and reaches its screen as a user would.
/// </summary>
static class Device
{
    /// <summary>Starts the app on a fresh device (or again on the given one, as after a restart).</summary>
    public static string Launch(bool keyboard = false, string? folder = null)
    {
        // A new process: the last one ends, and what it kept in static state is gone
        Phone.StopApp();
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        folder ??= Path.Combine(Path.GetTempPath(), "myexams-tests", Guid.NewGuid().ToString("N"));
        Phone.UseFolder(folder);
        if (keyboard)
            Phone.AttachKeyboard();
        else
            Phone.DetachKeyboard();
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        Phone.StartActivity(new Intent(application, typeof(MainActivity)));
        return folder;
    }

    public static AppShell Shell => Phone.OnUi(() => (AppShell)Application.Current!.Windows.Last().Page!);

    public static Page Page => Phone.OnUi(() => Shell.CurrentPage);

    /// <summary>Does something on the UI thread, then lets the app finish what follows from it.</summary>
    public static void Do(Action action)
    {
        Phone.OnUi(action);
        Phone.Settle();
    }

    /// <summary>The element on the page with this name or automation id.</summary>
    public static T Find<T>(Element root, string id) where T : Element => Phone.OnUi(() =>
        root.GetVisualTreeDescendants().OfType<T>().FirstOrDefault(e => e.AutomationId == id || e.StyleId == id)
        ?? throw new InvalidOperationException($"No {typeof(T).Name} {id} on {root}"));

    public static void Tap(Button button) => Do(button.SendClicked);

    /// <summary>Taps the menu row with this text, as the user does with the menu open.</summary>
    public static void TapMenu(string text) => Tap(Phone.OnUi(() => ((Element)Shell.FlyoutContent).GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == text)));

    /// <summary>The button in the page's title bar with this accessible name.</summary>
    public static Button TitleButton(Page page, string name) => Phone.OnUi(() =>
        ((Element)NavigationPage.GetTitleView(page)).GetVisualTreeDescendants().OfType<Button>().First(b => AutomationProperties.GetName(b) == name || b.Text == name));

    public static void Type(InputView input, string text) => Do(() => input.Text = text);

    /// <summary>Taps the list's first row that matches, once the list has loaded its rows.</summary>
    public static void Select(ListView list, Func<object, bool> which)
    {
        for (int i = 0; i < 50 && Phone.OnUi(() => list.ItemsSource) == null; i++)
            Thread.Sleep(100);
        Do(() => list.SelectedItem = list.ItemsSource.Cast<object>().First(which));
    }
}
