/*
 * Checks what a fresh launch shows: the ten menu rows in order, the three home items, the version
 * label, and how a large system font scale changes the layout of a home item.
 */
using Android.StandIn;
using MyExams.Models;
using MyExams.Views;

namespace MyExams.Tests;

public class StartTests
{
    [Fact]
    public void Start_ShowsTheMenuAndTheHomeItems()
    {
        Device.Launch();

        var rows = Phone.OnUi(() => ((Element)Device.Shell.FlyoutContent).GetVisualTreeDescendants().OfType<Button>().Select(b => b.Text).ToList());
        Assert.Equal(new[] { "Home", "Timetable", "Add Qualifications Scotland Exam", "Add Custom Exam", "Guides", "Export", "Privacy Policy", "Accessibility", "Report An Issue", "Use Dark Mode" }, rows);
        var home = Assert.IsType<HomePage>(Device.Page);
        var items = Phone.OnUi(() => home.FindByName<ListView>("HomepageListView").ItemsSource.Cast<HomepageMenuItem>().Select(i => i.id).ToList());
        Assert.Equal(new[] { HomepageMenuItem.Timetable, HomepageMenuItem.Guides, HomepageMenuItem.Export }, items);
        Assert.Equal("Version : 1.0.1", Phone.OnUi(() => Device.Shell.VersionLabel.Text));
    }

    [Fact]
    public void Start_WithALargeTextSetting_PutsEachHomeItemsImageUnderItsText()
    {
        // FontScale sits on the shared system configuration and is read during Launch; finally
        // puts it back to 1 so later tests start with normal text.
        var configuration = Android.Content.Res.Resources.System.Configuration;
        configuration.FontScale = 1.5f;
        try
        {
            Device.Launch();
        }
        finally
        {
            configuration.FontScale = 1f;
        }
        var list = Device.Find<ListView>(Device.Page, "HomepageListView");
        // A cell built fresh from the template exposes its layout; a single column means the image
        // sits under the text rather than beside it.
        var grid = Phone.OnUi(() => (Grid)((Border)((ViewCell)list.ItemTemplate.CreateContent()).View).Content);
        Assert.Single(grid.ColumnDefinitions);
    }
}
