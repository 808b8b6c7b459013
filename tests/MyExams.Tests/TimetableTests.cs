/*
 * UI tests that drive the exam timetable app on a simulated device. Device starts the app, taps
 * menu rows and buttons, types into named controls and picks list items. Phone runs reads on the
 * UI thread, records each alert and dialog in Shown, and returns queued answers, so Phone.Answer
 * must come before the tap that opens the prompt. Device.Launch returns its data folder, and
 * passing that folder back to Launch restarts the app on the same saved data. Most asserts compare
 * the Groups strings taken from the current timetable's view model.
 */
using Android.StandIn;
using Mopups.Services;
using MyExams.Models;
using MyExams.Models.Entities;
using MyExams.ViewModels;
using MyExams.Views;
using MyExams.Views.Popups;

namespace MyExams.Tests;

public class TimetableTests
{
    /// <summary>
    /// Casts the current page's BindingContext, so it is only valid while the timetable page is
    /// showing; on any other page the cast throws.
    /// </summary>
    static TimetableViewModel Timetable => Phone.OnUi(() => (TimetableViewModel)Device.Page.BindingContext);

    /// <summary>
    /// Flattens each group in display order, for example a Higher group holding Biology then Art
    /// becomes "Higher: Biology, Art".
    /// </summary>
    static List<string> Groups => Phone.OnUi(() => Timetable.Items.Select(g => $"{g.Heading}: {string.Join(", ", g.Select(e => e.subject))}").ToList());

    /// <summary>Adds a custom exam through the menu row and the form.</summary>
    internal static void AddCustom(string subject, string qualification, DateTime day)
    {
        Device.TapMenu("Add Custom Exam");
        var form = Assert.IsType<NewEditExamFormPage>(Device.Page);
        Device.Type(Device.Find<Entry>(form, "Subject"), subject);
        Device.Type(Device.Find<Entry>(form, "Qualification"), qualification);
        // The date is assigned straight to the picker inside Device.Do rather than typed.
        Device.Do(() => Device.Find<DatePicker>(form, "Day").Date = day);
        Device.Tap(Device.Find<Button>(form, "Save"));
    }

    /// <summary>Opens the timetable's FAB popup and picks the Qualifications Scotland list, then the exam.</summary>
    internal static void AddSqaThroughFab(string subject, string qualification)
    {
        Device.Tap(Device.Find<Button>(Device.Page, "FabButton"));
        // The popup just opened is the most recent entry on the Mopups stack, hence Last.
        var popup = Assert.IsType<FabPopupPage>(Phone.OnUi(() => MopupService.Instance.PopupStack.Last()));
        // Running the tab command with "sqa" replaces the current page with the Qualifications
        // Scotland list.
        Device.Do(() => popup.TabButtonPressed.Execute("sqa"));
        var list = Assert.IsType<NewElnorioExamPage>(Device.Page);
        // The match uses both subject and qualification because the same subject is listed at
        // several levels, as the search test shows for mathematics.
        Device.Select(Device.Find<ListView>(list, "SqaExams"), e => e is Exam x && x.subject == subject && x.qualification == qualification);
    }

    [Fact]
    public void AddedExams_AreGroupedByQualification_AndSurviveARestart()
    {
        // The folder is kept so the second launch below reloads the same saved exams.
        var folder = Device.Launch();
        AddCustom("Art", "Higher", new DateTime(2027, 5, 20));
        Device.TapMenu("Timetable");
        // Each addition is separated from the next by just over a second.
        Thread.Sleep(1100);
        AddSqaThroughFab("English", "National 5");
        Thread.Sleep(1100);
        AddSqaThroughFab("Mathematics", "Higher");

        Assert.IsType<TimetablePage>(Device.Page);
        // The later-added National 5 group comes first, and in Higher the SQA Mathematics row
        // precedes the custom Art exam.
        var expected = new[] { "National 5: English", "Higher: Mathematics, Art" };
        Assert.Equal(expected, Groups);

        // After the restart the app does not open on the timetable, so the menu tap is repeated
        // before comparing.
        Device.Launch(folder: folder);
        Device.TapMenu("Timetable");
        Assert.Equal(expected, Groups);
    }

    /// <summary>A fresh device with Art (Higher), English (National 5) and Biology (Higher) on the timetable.</summary>
    static string LaunchWithThreeExams()
    {
        // The dates put the exams in date order English (27 April), Biology (12 May), Art (20
        // May), which makes the default grouping "National 5: English" then "Higher: Biology,
        // Art".
        var folder = Device.Launch();
        AddCustom("Art", "Higher", new DateTime(2027, 5, 20));
        AddCustom("English", "National 5", new DateTime(2027, 4, 27));
        AddCustom("Biology", "Higher", new DateTime(2027, 5, 12));
        Device.TapMenu("Timetable");
        return folder;
    }

    [Fact]
    public void OrderAToZ_DeleteAndSave_CancelAnotherDeletion()
    {
        LaunchWithThreeExams();
        Assert.Equal(new[] { "National 5: English", "Higher: Biology, Art" }, Groups);

        // The queued answer picks the A to Z option from the sort prompt that the next tap opens.
        Phone.Answer("A to Z");
        Device.Tap(Device.TitleButton(Device.Page, "order by date or A to Z"));
        // Both the groups and the subjects inside them are now alphabetical.
        Assert.Equal(new[] { "Higher: Art, Biology", "National 5: English" }, Groups);
        Assert.Equal("\uf15d", Phone.OnUi(() => Timetable.CheckIcon));

        Device.Tap(Device.TitleButton(Device.Page, "edit"));
        DeleteRow("Art");
        Assert.Equal(new[] { "Higher: Biology", "National 5: English" }, Groups);
        // This title button keeps the deletion of Art; the later one with the other glyph discards
        // the deletion of English.
        Device.Tap(Device.TitleButton(Device.Page, "\uf00c"));
        Device.Tap(Device.TitleButton(Device.Page, "edit"));
        DeleteRow("English");
        Assert.Equal(new[] { "Higher: Biology" }, Groups);
        Device.Tap(Device.TitleButton(Device.Page, "\uf00d"));

        // English returns after the cancel, and the groups remain in A to Z order.
        Assert.Equal(new[] { "Higher: Biology", "National 5: English" }, Groups);
        // The store shows that only the confirmed deletion was saved; OrderBy keeps the check
        // independent of the store's ordering.
        Assert.Equal(new[] { "Biology", "English" }, Phone.OnUi(() => MyExams.ServiceHelper.GetService<MyExams.Services.DataStore>().GetTimetableItems().Select(e => e.subject).OrderBy(x => x)));
    }

    /// <summary>Taps the delete button of the row that shows this subject.</summary>
    static void DeleteRow(string subject)
    {
        // First throws if no displayed row has this subject.
        var exam = Phone.OnUi(() => Timetable.Items.SelectMany(g => g).First(e => e.subject == subject));
        Device.Do(() =>
        {
            // The row is built fresh from the list's item template rather than located among
            // rendered cells.
            var cell = (ViewCell)Device.Find<ListView>(Device.Page, "ItemsListView").ItemTemplate.CreateContent();
            // Binding the cell to the exam makes its delete button act on that exam.
            cell.BindingContext = exam;
            var delete = ((Grid)cell.View).Children.OfType<Button>().First();
            // The cell is parented to the page before the click, placing it in the page's element
            // tree like a displayed row.
            cell.Parent = Device.Page;
            delete.SendClicked();
        });
    }

    [Fact]
    public void ExamDetails_EditsTheExam()
    {
        LaunchWithThreeExams();
        // Under date order the first row of the first group is English (National 5); selecting it
        // opens the details page.
        Device.Do(() => Device.Find<ListView>(Device.Page, "ItemsListView").SelectedItem = Timetable.Items[0][0]);
        var details = Assert.IsType<ExamDetailsPage>(Device.Page);
        Assert.Contains("English\nNational 5", Phone.OnUi(() => Device.Find<Label>(details, "ExamDetails").Text));

        Device.Tap(Device.Find<Button>(details, "ExamDetailsAction"));
        var form = Assert.IsType<NewEditExamFormPage>(Device.Page);
        Device.Type(Device.Find<Entry>(form, "Subject"), "English Language");
        Device.Tap(Device.Find<Button>(form, "Save"));

        // Saving the form returns to the same details page instance, whose label now shows the new
        // subject.
        Assert.Same(details, Device.Page);
        Assert.StartsWith("English Language", Phone.OnUi(() => Device.Find<Label>(details, "ExamDetails").Text));
        Device.Do(() => Device.Shell.GoToAsync(".."));
        // The renamed exam keeps its place in the timetable after going back.
        Assert.Equal(new[] { "National 5: English Language", "Higher: Biology, Art" }, Groups);
    }

    [Fact]
    public void Form_RefusesAnEmptySubjectAndAnEndBeforeTheStart()
    {
        Device.Launch();
        Device.TapMenu("Add Custom Exam");
        var form = Assert.IsType<NewEditExamFormPage>(Device.Page);
        Assert.Equal("Add Custom Exam", Phone.OnUi(() => form.Title));
        Device.Tap(Device.Find<Button>(form, "Save"));
        Assert.Contains("[alert] Subject missing: Please enter a subject. [OK]", Phone.Shown);

        Device.Type(Device.Find<Entry>(form, "Subject"), "Art");
        // An end time of 08:00 is what the form rejects as not after its start.
        Device.Do(() => Device.Find<TimePicker>(form, "End").Time = new TimeSpan(8, 0, 0));
        Device.Tap(Device.Find<Button>(form, "Save"));
        Assert.Contains("[alert] Times: The end time must be after the start time. [OK]", Phone.Shown);
        Assert.Same(form, Device.Page);
        // Neither rejected save stored anything.
        Assert.Empty(Phone.OnUi(() => MyExams.ServiceHelper.GetService<MyExams.Services.DataStore>().GetTimetableItems()));
    }

    [Fact]
    public void SqaList_SearchesBySubject_AndRefusesAnExamAlreadyAdded()
    {
        Device.Launch();
        Device.TapMenu("Add Qualifications Scotland Exam");
        var page = Assert.IsType<NewElnorioExamPage>(Device.Page);
        var list = Device.Find<ListView>(page, "SqaExams");
        Device.Type(Device.Find<SearchBar>(page, "SqaSearch"), "math");
        // The "math" search yields two rows, National 5 before Higher.
        Assert.Equal(new[] { "National 5", "Higher" }, Phone.OnUi(() => list.ItemsSource.Cast<Exam>().Select(e => e.qualification)));
        Device.Select(list, e => ((Exam)e).qualification == "Higher");
        Assert.IsType<HomePage>(Device.Page);

        Device.TapMenu("Add Qualifications Scotland Exam");
        Device.Select(Device.Find<ListView>(Device.Page, "SqaExams"), e => ((Exam)e).subject == "Mathematics" && ((Exam)e).qualification == "Higher");
        Assert.Contains("[alert] Already added: This exam is already in your timetable. [OK]", Phone.Shown);
        // The refused pick leaves the list page open and the store with a single exam.
        Assert.IsType<NewElnorioExamPage>(Device.Page);
        Assert.Single(Phone.OnUi(() => MyExams.ServiceHelper.GetService<MyExams.Services.DataStore>().GetTimetableItems()));
    }

    [Fact]
    public void HelpPopup_LooksUpAnExam_ThatCanBeAddedOnce()
    {
        Device.Launch();
        Device.TapMenu("Timetable");
        Device.Tap(Device.TitleButton(Device.Page, "help"));
        var popup = Assert.IsType<PopupTimetable>(Phone.OnUi(() => CommunityToolkit.Maui.Views.Popup.Shown.Last()));
        Device.Type(Device.Find<Entry>(popup, "LookupEntry"), "bio");
        Device.Select(Device.Find<ListView>(popup, "LookupResults"), _ => true);

        // Picking a lookup result closes the popup and opens that exam's details.
        Assert.Empty(Phone.OnUi(() => CommunityToolkit.Maui.Views.Popup.Shown));
        var details = Assert.IsType<ExamDetailsPage>(Device.Page);
        Device.Tap(Device.Find<Button>(details, "ExamDetailsAction"));
        Assert.Equal(new[] { "Higher: Biology" }, Groups);

        Device.Tap(Device.TitleButton(Device.Page, "help"));
        popup = Assert.IsType<PopupTimetable>(Phone.OnUi(() => CommunityToolkit.Maui.Views.Popup.Shown.Last()));
        Device.Type(Device.Find<Entry>(popup, "LookupEntry"), "bio");
        Device.Select(Device.Find<ListView>(popup, "LookupResults"), _ => true);
        // The details page opened from the second lookup is the new current page, so it is looked
        // up again instead of reusing the earlier variable.
        Device.Tap(Device.Find<Button>(Device.Page, "ExamDetailsAction"));
        Assert.Contains("[alert] Already added: This exam is already in your timetable. [OK]", Phone.Shown);
        Assert.Equal(new[] { "Higher: Biology" }, Phone.OnUi(() => MyExams.ServiceHelper.GetService<MyExams.Services.DataStore>().GetTimetableItems().Select(e => $"{e.qualification}: {e.subject}")));
    }

    [Fact]
    public void Labels_FilterTheGroups_AndACancelledDialogChangesNothing()
    {
        LaunchWithThreeExams();
        // Each qualification filter is a Button bound to a TimetableLabelOption.
        var labels = Phone.OnUi(() => ((Element)Device.Page).GetVisualTreeDescendants().OfType<Button>().Where(b => b.BindingContext is TimetableLabelOption).ToList());
        Assert.Equal(new[] { "Higher", "National 5" }, Phone.OnUi(() => labels.Select(b => b.Text)));

        // The answers follow label order: untick Higher, keep National 5. The recorded dialog
        // shows both were ticked beforehand.
        Phone.Answer(new[] { false, true });
        Device.Tap(labels[0]);
        Assert.Equal(new[] { "National 5: English" }, Groups);
        Assert.Contains("[dialog] Show qualifications: [x] Higher, [x] National 5", Phone.Shown);

        // A null answer stands for a cancelled dialog, which must leave the filter as it was.
        Phone.Answer(new object?[] { null });
        Device.Tap(Phone.OnUi(() => ((Element)Device.Page).GetVisualTreeDescendants().OfType<Button>().First(b => b.BindingContext is TimetableLabelOption)));
        Assert.Equal(new[] { "National 5: English" }, Groups);
    }

    [Fact]
    public void Notes_DropCharactersNotOnAKeyboardWhenSet_AndSurviveARestart()
    {
        var folder = Device.Launch();
        Device.TapMenu("Timetable");
        Device.Type(Device.Find<Editor>(Device.Page, "NotesEditor"), "Revise “poems” ✓");
        // With the preference unset, curly quotes and the check mark are kept.
        Assert.Equal("Revise “poems” ✓", Phone.OnUi(() => Device.Find<Editor>(Device.Page, "NotesEditor").Text));

        // The preference is set before relaunching so the new launch reads it.
        Phone.OnUi(() => Preferences.Default.Set("remove_characters_not_on_keyboard", true));
        Device.Launch(folder: folder);
        Device.TapMenu("Timetable");
        var notes = Device.Find<Editor>(Device.Page, "NotesEditor");
        // Text already saved is not filtered on load; only text typed afterwards is.
        Assert.Equal("Revise “poems” ✓", Phone.OnUi(() => notes.Text));
        Device.Type(notes, "Bring £2 “pens” ✓");
        // The curly quotes and the check mark are dropped while the pound sign stays.
        Assert.Equal("Bring £2 pens ", Phone.OnUi(() => notes.Text));
    }
}
