/*
 * Builds the shell's whole interface in code: shell and status bar colours, a flyout header with a
 * banner image and title, a scrollable flyout menu of ten icon-and-button rows, a version label
 * that reacts to five taps, and one flyout item whose "home" route creates HomePage from a
 * template. InitializeComponent creates every control and assigns the public fields. Each menu row
 * comes from CreateFlyoutMenuRow, which hands its label and button back through out parameters so
 * the fields hold them. It also wires one click handler to both the row tap and the button click.
 * Font names are read by key from the application's resources through GetStaticResource, so those
 * resources must exist before InitializeComponent runs.
 */
using System;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MyExams
{
    public partial class AppShell
    {
        /// <summary>
        /// Becomes FlyoutContent, so the menu rows and the version label scroll as one unit.
        /// </summary>
        public global::Microsoft.Maui.Controls.ScrollView FlyoutScrollView;

        /// <summary>
        /// Each Icon/Button field pair is filled through CreateFlyoutMenuRow's out parameters, one
        /// pair per menu row.
        /// </summary>
        public global::Microsoft.Maui.Controls.Label HomeIcon;

        public global::Microsoft.Maui.Controls.Button HomeButton;

        public global::Microsoft.Maui.Controls.Label TimetableIcon;

        public global::Microsoft.Maui.Controls.Button TimetableButton;

        public global::Microsoft.Maui.Controls.Label AddSQAIcon;

        public global::Microsoft.Maui.Controls.Button AddSQAButton;

        public global::Microsoft.Maui.Controls.Label AddCustomIcon;

        public global::Microsoft.Maui.Controls.Button AddCustomButton;

        public global::Microsoft.Maui.Controls.Label GuidesIcon;

        public global::Microsoft.Maui.Controls.Button GuidesButton;

        public global::Microsoft.Maui.Controls.Label ExportIcon;

        public global::Microsoft.Maui.Controls.Button ExportButton;

        public global::Microsoft.Maui.Controls.Label PrivacyIcon;

        public global::Microsoft.Maui.Controls.Button PrivacyButton;

        public global::Microsoft.Maui.Controls.Label AccessibilityIcon;

        public global::Microsoft.Maui.Controls.Button AccessibilityButton;

        public global::Microsoft.Maui.Controls.Label ReportIssueIcon;

        public global::Microsoft.Maui.Controls.Button ReportIssueButton;

        public global::Microsoft.Maui.Controls.Label ThemeToggleIcon;

        public global::Microsoft.Maui.Controls.Button ThemeToggleButton;

        /// <summary>
        /// Its text is not set here; taps on it go through its container, which needs five taps to
        /// raise OnVersionLabelPressed.
        /// </summary>
        public global::Microsoft.Maui.Controls.Label VersionLabel;

        /// <summary>
        /// These attributes tell nullable analysis that every listed field is non-null after
        /// InitializeComponent returns, so any new field needs both an attribute here and an
        /// assignment inside the method.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("FlyoutScrollView")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("HomeIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("HomeButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("TimetableIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("TimetableButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("AddSQAIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("AddSQAButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("AddCustomIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("AddCustomButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("GuidesIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("GuidesButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("ExportIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("ExportButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("PrivacyIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("PrivacyButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("AccessibilityIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("AccessibilityButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("ReportIssueIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("ReportIssueButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("ThemeToggleIcon")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("ThemeToggleButton")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("VersionLabel")]
        private void InitializeComponent()
        {
            var brandColor = Color.FromArgb("#1E2A4C");

            Resources = new ResourceDictionary();
            Title = "MyExams";
            FlyoutBackgroundColor = brandColor;
            Shell.SetBackgroundColor(this, brandColor);
            Shell.SetForegroundColor(this, Colors.White);
            Shell.SetTitleColor(this, Colors.White);

            Behaviors.Add(new StatusBarBehavior
            {
                StatusBarColor = brandColor,
                StatusBarStyle = StatusBarStyle.LightContent
            });
            Behaviors.Add(new global::MyExams.Behaviors.ShellKeyboardNavigationBehavior());

            // Flyout header
            var headerGrid = new Grid
            {
                BackgroundColor = brandColor,
                HeightRequest = 120
            };
            var headerStack = new StackLayout
            {
                Padding = new Thickness(16, 10, 0, 16),
                BackgroundColor = brandColor
            };
            headerStack.Children.Add(new Image
            {
                Margin = new Thickness(0, 10, 0, 16),
                WidthRequest = 140,
                Source = ImageSource.FromFile("examsbannerqs.jpg"),
                HorizontalOptions = LayoutOptions.Start
            });
            headerStack.Children.Add(new Label
            {
                TextColor = Colors.White,
                FontSize = 14,
                FontFamily = GetStaticResource("Jost-Medium") as string,
                VerticalOptions = LayoutOptions.End,
                Text = "MyExams"
            });
            headerGrid.Children.Add(headerStack);
            FlyoutHeader = headerGrid;

            // Flyout content
            FlyoutScrollView = new ScrollView();
            FlyoutScrollView.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FDFCF3"), Color.FromArgb("#283031"));
            AutomationProperties.SetIsInAccessibleTree(FlyoutScrollView, true);
            AutomationProperties.SetName(FlyoutScrollView, "Navigation Menu");
            AutomationProperties.SetHelpText(FlyoutScrollView, "Menu with navigation options");
            SemanticProperties.SetHint(FlyoutScrollView, "Scroll to see all menu options");

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            contentGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FDFCF3"), Color.FromArgb("#283031"));
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

            var menuStack = new StackLayout
            {
                Margin = new Thickness(0, -5, 0, 0),
                BackgroundColor = Colors.Transparent
            };
            Grid.SetRow(menuStack, 0);

            menuStack.Children.Add(CreateFlyoutMenuRow("\uF015", "Home", "Home",
                "Navigate to home page", "Press Enter to navigate to home page",
                OnHomeClicked, out HomeIcon, out HomeButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF073", "Timetable", "Timetable",
                "Navigate to timetable page", "Press Enter to view your exam timetable",
                OnTimetableClicked, out TimetableIcon, out TimetableButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF055", "Add Qualifications Scotland Exam", "Add Qualifications Scotland Exam",
                "Add new Qualifications Scotland exam to your timetable", "Press Enter to add a new Qualifications Scotland exam",
                OnAddSQAClicked, out AddSQAIcon, out AddSQAButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF055", "Add Custom Exam", "Add Custom Exam",
                "Add new custom exam to your timetable", "Press Enter to add a new custom exam",
                OnAddCustomClicked, out AddCustomIcon, out AddCustomButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF03A", "Guides", "Guides",
                "View guides and help information", "Press Enter to view guides",
                OnGuidesClicked, out GuidesIcon, out GuidesButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF56E", "Export", "Export",
                "Export your exam timetable", "Press Enter to export data",
                OnExportClicked, out ExportIcon, out ExportButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF15B", "Privacy Policy", "Privacy Policy",
                "View privacy policy and data usage information", "Press Enter to view privacy policy",
                OnPrivacyPolicyClicked, out PrivacyIcon, out PrivacyButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF193", "Accessibility", "Accessibility",
                "View accessibility statement and information", "Press Enter to view accessibility information",
                OnAccessibilityClicked, out AccessibilityIcon, out AccessibilityButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF128", "Report An Issue", "Report An Issue",
                "Report an issue or provide feedback", "Press Enter to report an issue",
                OnReportIssueClicked, out ReportIssueIcon, out ReportIssueButton));
            menuStack.Children.Add(CreateFlyoutMenuRow("\uF186", "Theme", "Theme Toggle",
                "Switch between light and dark mode", "Press Enter to toggle theme",
                OnThemeToggleClicked, out ThemeToggleIcon, out ThemeToggleButton));

            contentGrid.Children.Add(menuStack);

            var versionContainer = new ContentView();
            Grid.SetRow(versionContainer, 1);
            var versionTap = new TapGestureRecognizer { NumberOfTapsRequired = 5 };
            versionTap.Tapped += OnVersionLabelPressed;
            versionContainer.GestureRecognizers.Add(versionTap);

            VersionLabel = new Label
            {
                Margin = new Thickness(10, 10, 10, 10),
                FontSize = 10,
                FontFamily = GetStaticResource("Jost-Medium") as string,
                HorizontalTextAlignment = TextAlignment.Center
            };
            VersionLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
            versionContainer.Content = VersionLabel;
            contentGrid.Children.Add(versionContainer);

            FlyoutScrollView.Content = contentGrid;
            FlyoutContent = FlyoutScrollView;

            // Shell items
            var mainItem = new FlyoutItem { Title = "Main" };
            var homeContent = new ShellContent
            {
                Route = "home",
                ContentTemplate = new DataTemplate(typeof(global::MyExams.Views.HomePage))
            };
            mainItem.Items.Add(homeContent);
            Items.Add(mainItem);
        }

        /// <summary>
        /// The text parameter is the visible caption and automationName is what screen readers
        /// announce; only the theme row passes different values ("Theme" and "Theme Toggle").
        /// </summary>
        private Grid CreateFlyoutMenuRow(string glyph, string text, string automationName, string helpText, string hint,
            EventHandler clicked, out Label icon, out Button button)
        {
            var row = new Grid { Padding = new Thickness(0) };
            // Uses the same light/dark pair as the scroll view, so rows blend into the menu
            // background.
            row.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FDFCF3"), Color.FromArgb("#283031"));

            var tap = new TapGestureRecognizer();
            // The lambda forwards the recognizer's own sender, so a handler gets a different
            // sender when the row is tapped than when the button is clicked.
            tap.Tapped += (sender, e) => clicked(sender, e);
            row.GestureRecognizers.Add(tap);

            // A fixed 48-unit icon column keeps every caption starting at the same x position,
            // whatever the glyph width.
            row.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(48)));
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

            // With FontAutoScalingEnabled off, the glyph stays at size 20 whatever the system text
            // size, so it keeps fitting the fixed column.
            icon = new Label
            {
                Text = glyph,
                FontFamily = GetStaticResource("FontAwesomeSolid") as string,
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAutoScalingEnabled = false
            };
            icon.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
            Grid.SetColumn(icon, 0);
            row.Children.Add(icon);

            // The 2-unit border is transparent by default, so later changing only its colour
            // leaves the button's size unchanged.
            button = new global::MyExams.Controls.LeftAlignedButton
            {
                Text = text,
                FontFamily = GetStaticResource("Jost-Medium") as string,
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
                BackgroundColor = Colors.Transparent,
                BorderWidth = 2,
                BorderColor = Colors.Transparent,
                Padding = new Thickness(4, 12, 12, 12),
                HorizontalOptions = LayoutOptions.Fill
            };
            button.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
            // The same handler serves the row tap, and one pair of focus handlers serves every
            // row.
            button.Clicked += clicked;
            button.Focused += OnMenuButtonFocused;
            button.Unfocused += OnMenuButtonUnfocused;
            AutomationProperties.SetIsInAccessibleTree(button, true);
            AutomationProperties.SetName(button, automationName);
            AutomationProperties.SetHelpText(button, helpText);
            SemanticProperties.SetHint(button, hint);
            Grid.SetColumn(button, 1);
            row.Children.Add(button);

            // Callers add rows to the menu in call order, which sets the order of the flyout
            // entries.
            return row;
        }

        /// <summary>
        /// Returns null when Application.Current is null. The callers' "as string" casts also give
        /// null when the value is not a string.
        /// </summary>
        private static object GetStaticResource(string key)
        {
            return Application.Current?.Resources[key];
        }
    }
}
