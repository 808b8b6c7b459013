using Android.StandIn;
using Android.Views;
using MyExams.Services;
using MyExams.Views;

namespace MyExams.Tests;

public class KeyboardTests
{
    static void Press(Keycode key, bool ctrl = false, bool shift = false)
    {
        Phone.PressKey(key, ctrl, shift);
        Phone.Settle();
    }

    static bool MenuOpen => Phone.OnUi(() => Device.Shell.FlyoutIsPresented);

    [Fact]
    public void F1OpensTheMenuOnHome_EscapeClosesIt_CtrlMOpensIt_CtrlTabMovesDown()
    {
        Device.Launch(keyboard: true);
        Press(Keycode.F1);
        Assert.True(MenuOpen);
        // F1 also focuses the Home row, and a blue border marks that focus.
        Assert.True(Phone.OnUi(() => Device.Shell.HomeButton.IsFocused));
        Assert.Equal(Colors.Blue, Phone.OnUi(() => Device.Shell.HomeButton.BorderColor));

        Press(Keycode.Escape);
        Assert.False(MenuOpen);
        Assert.False(Phone.OnUi(() => Device.Shell.HomeButton.IsFocused));

        Press(Keycode.M, ctrl: true);
        Assert.True(MenuOpen);
        Press(Keycode.Tab, ctrl: true);
        Assert.True(Phone.OnUi(() => Device.Shell.TimetableButton.IsFocused));
        Press(Keycode.Tab, ctrl: true, shift: true);
        Assert.True(Phone.OnUi(() => Device.Shell.HomeButton.IsFocused));

        // Focus is on Home at this point, and the rows run Home, Timetable, Add Qualifications
        // Scotland Exam, Add Custom Exam, Guides, so four Ctrl+Tabs land on Guides.
        for (int i = 0; i < 4; i++)
            Press(Keycode.Tab, ctrl: true);
        Assert.True(Phone.OnUi(() => Device.Shell.GuidesButton.IsFocused));
        Press(Keycode.Enter);
        Assert.IsType<GuidePage>(Device.Page);
        Assert.False(MenuOpen);
    }

    [Fact]
    public void Home_DownThenEnter_OpensTheSecondItemsPage()
    {
        Device.Launch(keyboard: true);
        // Ctrl+Tab focuses the home list, and Down moves to its second item; the home items are
        // Timetable, Guides, Export, so Enter opens Guides.
        Press(Keycode.Tab, ctrl: true);
        Press(Keycode.DpadDown);
        Press(Keycode.Enter);
        Assert.IsType<GuidePage>(Device.Page);
    }

    [Fact]
    public void Home_TabMovesToTheMenuButton_AndTabThereBackToTheList()
    {
        Device.Launch(keyboard: true);
        var realms = new List<FocusRealm>();
        // Each realm change is recorded so the test can check both the move to Toolbar and the
        // return to Page, in that order.
        AndroidFocusManager.Instance.FocusRealmChanged += (s, e) => realms.Add(e.NewRealm);
        var list = Device.Find<ListView>(Device.Page, "HomepageListView");
        Press(Keycode.Tab, ctrl: true);
        Assert.True(Phone.OnUi(() => list.IsFocused));

        Press(Keycode.Tab);
        // The menu button is a native ImageButton in the toolbar, outside the MAUI tree, so focus
        // is read from the activity's CurrentFocus.
        var menuButton = Phone.OnUi(() => Phone.CurrentActivity!.CurrentFocus!);
        Assert.IsType<Android.Widget.ImageButton>(menuButton);
        Assert.Equal(FocusRealm.Toolbar, AndroidFocusManager.Instance.CurrentRealm);

        Press(Keycode.Tab);
        Assert.True(Phone.OnUi(() => list.IsFocused));
        Assert.Equal(new[] { FocusRealm.Toolbar, FocusRealm.Page }, realms);

        // A tap on the menu button opens the menu; Escape still reaches the Shell and closes it
        Device.Do(() => menuButton.PerformClick());
        Assert.True(MenuOpen);
        Press(Keycode.Escape);
        Assert.False(MenuOpen);
    }

    [Fact]
    public void Timetable_DownMovesTheListsSelectionOneRowAPress_AndEnterKeepsIt()
    {
        Device.Launch(keyboard: true);
        // Three exams give the timetable list at least three groups for Down to move through.
        TimetableTests.AddCustom("Art", "Higher", new DateTime(2027, 5, 20));
        TimetableTests.AddCustom("English", "National 5", new DateTime(2027, 4, 27));
        TimetableTests.AddCustom("Maths", "Advanced Higher", new DateTime(2027, 5, 3));
        Device.TapMenu("Timetable");
        var list = Device.Find<ListView>(Device.Page, "ItemsListView");
        Device.Do(() => list.Focus());

        // After Focus, one Down is expected to select the second group, and the next Down the
        // third.
        Press(Keycode.DpadDown);
        var groups = Phone.OnUi(() => list.ItemsSource.Cast<object>().ToList());
        Assert.Same(groups[1], Phone.OnUi(() => list.SelectedItem));
        Press(Keycode.DpadDown);
        Assert.Same(groups[2], Phone.OnUi(() => list.SelectedItem));
        Press(Keycode.Enter);
        Assert.Same(groups[2], Phone.OnUi(() => list.SelectedItem));
        Assert.IsType<TimetablePage>(Device.Page);
    }

    [Fact]
    public void WithoutAKeyboard_F1LeavesTheMenuClosed_UntilOneIsAttached()
    {
        Device.Launch();
        var firstHome = Device.Find<ListView>(Device.Page, "HomepageListView");
        // Without a keyboard, focus is put on the Shell's native view so that F1 reaches it, and
        // the menu still stays closed.
        Phone.OnUi(() => ((Android.Views.View)Device.Shell.Handler!.PlatformView!).RequestFocus());
        Press(Keycode.F1);
        Assert.False(MenuOpen);

        // Attaching a keyboard recreates the activity, with a new window and home page
        Phone.AttachKeyboard();
        // The recreation that AttachKeyboard sets off is waited for by time and then by Settle,
        // before GoToAsync runs on the new Shell.
        Thread.Sleep(3500);
        Phone.Settle();
        Device.Do(() => Device.Shell.GoToAsync("timetable"));
        Press(Keycode.F1);
        Assert.True(MenuOpen);
        // firstHome belongs to the discarded window, and its keyboard behaviour is expected to
        // stay out of keyboard mode.
        Assert.False(Phone.OnUi(() => firstHome.Behaviors.OfType<MyExams.Behaviors.ListViewKeyboardBehavior>().Single().IsKeyboardMode));
    }

    [Fact]
    public void InTouchMode_FocusingAMenuRowRunsIt()
    {
        // Without a keyboard the device is in touch mode, where a menu row that gains focus runs
        // as if it had been tapped.
        Device.Launch();
        Device.Do(() => Device.Shell.FlyoutIsPresented = true);
        Device.Do(() => Device.Shell.GuidesButton.Focus());
        Assert.IsType<GuidePage>(Device.Page);
        Assert.False(MenuOpen);
    }
}
