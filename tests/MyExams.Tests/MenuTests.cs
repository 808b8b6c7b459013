using Android.StandIn;
using Microsoft.AppCenter.Analytics;
using MyExams.Models;
using MyExams.Models.Entities;
using MyExams.Views;

namespace MyExams.Tests;

public class MenuTests
{
    /// <summary>
    /// Tracked scans every event since the service started, not only this test's, so a match may
    /// come from an earlier test. When a key is given, that property's value must also match.
    /// </summary>
    static bool Tracked(string name, string? key = null, string? value = null) =>
        Analytics.Events.Any(e => e.Name == name && (key == null || e.Properties[key] == value));

    [Fact]
    public void EachMenuRow_ReachesItsPage_AndSendsItsEvent()
    {
        Device.Launch();
        // For rows whose Event is null, only the page reached and the closed menu are checked.
        var rows = new (string Row, Type Page, string? Event)[]
        {
            ("Timetable", typeof(TimetablePage), FirebaseEvents.TIMETABLE_CLICKED_HAMBURGER),
            ("Add Qualifications Scotland Exam", typeof(NewElnorioExamPage), null),
            ("Add Custom Exam", typeof(NewEditExamFormPage), null),
            ("Guides", typeof(GuidePage), FirebaseEvents.GUIDES_CLICKED_HAMBURGER),
            ("Export", typeof(ExportPage), FirebaseEvents.EXPORT_CLICKED_HAMBURGER),
            ("Privacy Policy", typeof(PrivacyPolicyNew), FirebaseEvents.PRIVACY_POLICY_VIEWED_HAMBURGER),
            ("Accessibility", typeof(AccessibilityPageNew), FirebaseEvents.ACCESSIBILITY_VIEWED_HAMBURGER),
            ("Home", typeof(HomePage), null)
        };
        foreach (var (row, page, name) in rows)
        {
            // The menu is reopened before every row, because each tap is expected to close it.
            Device.Do(() => Device.Shell.FlyoutIsPresented = true);
            Device.TapMenu(row);
            Assert.IsType(page, Device.Page);
            Assert.False(Phone.OnUi(() => Device.Shell.FlyoutIsPresented));
            Assert.True(name == null || Tracked(name), row);
        }
    }

    [Fact]
    public void HomeItem_OpensItsPage()
    {
        Device.Launch();
        Device.Select(Device.Find<ListView>(Device.Page, "HomepageListView"), i => ((HomepageMenuItem)i).id == HomepageMenuItem.Export);
        Assert.IsType<ExportPage>(Device.Page);
        Assert.True(Tracked(FirebaseEvents.EXPORT_CLICKED_HOMEPAGE));
    }

    [Fact]
    public void Guide_OpensItsLinkInTheBrowser()
    {
        Device.Launch();
        Device.TapMenu("Guides");
        var list = Device.Find<CollectionView>(Device.Page, "GuideListView");
        var guide = Phone.OnUi(() => ((IEnumerable<Grouping<GuideMenuItem>>)list.ItemsSource).First().First());
        Device.Do(() => list.SelectedItem = guide);

        Assert.Contains($"[browser] {guide.Url}", Phone.Shown);
        Assert.True(Tracked(FirebaseEvents.URL_CLICKED, "url", guide.Url));
        // The selection is cleared after the link opens, which lets the same guide be selected
        // again below.
        Assert.Null(Phone.OnUi(() => list.SelectedItem));

        // On a device with no browser the link stays unopened, and the app carries on
        var crashes = Phone.Crashes.Count;
        // HasBrowser is a Phone setting shared across the run, so finally restores it even if the
        // tap throws.
        Phone.HasBrowser = false;
        try
        {
            Device.Do(() => list.SelectedItem = guide);
        }
        finally
        {
            Phone.HasBrowser = true;
        }
        // An unchanged crash count shows that the missing browser caused no crash.
        Assert.Equal(crashes, Phone.Crashes.Count);
        Assert.IsType<GuidePage>(Device.Page);
    }

    [Fact]
    public void ThemeSwitch_OffersTheOtherTheme_AndSurvivesARestart()
    {
        // Launch returns the data folder, and passing it back below restarts the app on the same
        // stored data, so the saved theme is read again.
        var folder = Device.Launch();
        Device.Do(() => Device.Shell.FlyoutIsPresented = true);
        Device.TapMenu("Use Dark Mode");
        Assert.Equal(AppTheme.Dark, Phone.OnUi(() => Application.Current!.RequestedTheme));
        Assert.Contains("[alert] Theme Changed: Please restart the app to fully apply the theme change. [OK]", Phone.Shown);
        Assert.False(Phone.OnUi(() => Device.Shell.FlyoutIsPresented));
        Assert.Equal("Use Light Mode", Phone.OnUi(() => Device.Shell.ThemeToggleButton.Text));

        Device.Launch(folder: folder);
        Assert.Equal(AppTheme.Dark, Phone.OnUi(() => Application.Current!.RequestedTheme));
        // TapMenu finds the row in FlyoutContent whether or not the menu is open, so no opening
        // step is needed here.
        Device.TapMenu("Use Light Mode");
        Assert.Equal(AppTheme.Light, Phone.OnUi(() => Application.Current!.RequestedTheme));
        Assert.Equal("Use Dark Mode", Phone.OnUi(() => Device.Shell.ThemeToggleButton.Text));
    }

    [Fact]
    public void ReportAnIssue_ComposesTheFeedbackEmailWithTheVersion()
    {
        Device.Launch();
        Device.TapMenu("Report An Issue");
        var email = Assert.IsType<EmailMessage>(Phone.Opened.Last());
        Assert.Equal(new[] { "feedback@exams.example" }, email.To);
        Assert.Equal("MyExams - user feedback", email.Subject);
        Assert.Contains("App Name: MyExams\nVersion: 1.0\n", email.Body);
        Assert.Contains("OS: Android", email.Body);
        Assert.True(Tracked(FirebaseEvents.REPORT_ISSUE));
    }

    [Fact]
    public void Export_SharesOneLineAnExam_OrSaysThereAreNone()
    {
        Device.Launch();
        Device.TapMenu("Export");
        // With no exams yet, Share gives an alert; after one exam is added, the Export page is
        // opened again before Share is tapped a second time.
        Device.Tap(Device.Find<Button>(Device.Page, "ExportShare"));
        Assert.Contains("[alert] Export: You have no exams to export. [OK]", Phone.Shown);

        TimetableTests.AddCustom("Art", "Higher", new DateTime(2027, 5, 20));
        Device.TapMenu("Export");
        Device.Tap(Device.Find<Button>(Device.Page, "ExportShare"));
        var share = Assert.IsType<ShareTextRequest>(Phone.Opened.Last());
        // The double space comes from the exam name's trailing space plus the separator. The 09:00
        // - 10:00 times are not passed to AddCustom, so they come from what it or the app fills
        // in.
        Assert.Equal("Art - Higher  - Thu 20 May - 09:00 - 10:00", share.Text);
    }

    [Fact]
    public void AccessibilityAndPrivacyLinks_OpenOnTheDevice()
    {
        Device.Launch();
        Device.TapMenu("Accessibility");
        foreach (var button in Phone.OnUi(() => ((Element)Device.Page).GetVisualTreeDescendants().OfType<Button>().Take(3).ToList()))
            Device.Tap(button);
        Assert.Contains(Phone.Opened, o => o is EmailMessage { Subject: "Exam Board Mobile App Accessibility" });
        Assert.Contains("[open] https://www.examboard.example/feedback.html?id=12", Phone.Shown);

        Device.TapMenu("Privacy Policy");
        // Single also asserts that the privacy page has exactly one button.
        Device.Tap(Phone.OnUi(() => ((Element)Device.Page).GetVisualTreeDescendants().OfType<Button>().Single()));
        Assert.Contains("[open] https://www.examboard.example/privacy.html", Phone.Shown);
    }

    [Fact]
    public void AboutPage_ShowsTheAppsNameAndVersion()
    {
        Device.Launch();
        Device.Do(() => Device.Shell.GoToAsync("about"));
        Assert.Equal("MyExams\nVersion 1.0 (1)", Phone.OnUi(() => Device.Find<Label>(Device.Page, "AboutText").Text));
    }
}
