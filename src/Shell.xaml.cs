using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using MyExams.Controls;
using MyExams.Models;
using MyExams.Services;
using MyExams.Views;
using System.ComponentModel;

namespace MyExams;

public partial class AppShell : Shell
{
    private IKeyboardDetectionService? _keyboardService;
    private bool _isKeyboardMode;
    private DateTime _lastNavigationTime = DateTime.MinValue;

    public AppShell()
    {
        InitializeComponent();

        // The code-built shell registers its controls' names, as XAML would, so FindByName finds them
        Microsoft.Maui.Controls.Internals.INameScope names = new Microsoft.Maui.Controls.Internals.NameScope();
        Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, names);
        foreach (var field in typeof(AppShell).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
            names.RegisterName(field.Name, field.GetValue(this));

        // Initialize keyboard detection service
        try
        {
            _keyboardService = ServiceHelper.GetService<IKeyboardDetectionService>();
            if (_keyboardService != null)
            {
                _keyboardService.KeyboardConnectedChanged += OnKeyboardConnectedChanged;
                _isKeyboardMode = _keyboardService.IsKeyboardConnected;
                ConfigureForKeyboardState(_isKeyboardMode);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to register for keyboard events: {ex.Message}");
        }

        // Register routes
        Routing.RegisterRoute("timetable", typeof(TimetablePage));
        Routing.RegisterRoute("guide", typeof(GuidePage));
        Routing.RegisterRoute("export", typeof(ExportPage));
        Routing.RegisterRoute("about", typeof(AboutPage));
        Routing.RegisterRoute("newexam", typeof(NewEditExamFormPage));
        Routing.RegisterRoute("newsqaexam", typeof(NewElnorioExamPage));
        Routing.RegisterRoute("examdetails", typeof(ExamDetailsPage));
        Routing.RegisterRoute("privacypolicy", typeof(PrivacyPolicyNew));
        Routing.RegisterRoute("accessibility", typeof(AccessibilityPageNew));

        // Set version label
        UpdateVersionLabel();

        // Update theme toggle state
        UpdateThemeToggle();

        // Register for theme changes
        if (Application.Current != null)
        {
            Application.Current.RequestedThemeChanged += OnRequestedThemeChanged;
        }

        // Handle flyout open/close events
        PropertyChanged += OnShellPropertyChanged;
    }

    private void OnRequestedThemeChanged(object? sender, AppThemeChangedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Update theme toggle when system theme changes (important for auto mode)
            try
            {
                UpdateThemeToggle();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error updating theme toggle on theme change: {ex.Message}");
            }
        });

    }

    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
        // Cleanup when Shell is being detached
        if (Handler == null)
        {
            Cleanup();
        }
        else
        {
            // The constructor's update returned early, before a handler existed
            UpdateThemeToggle();
        }
    }

    private void Cleanup()
    {
        try
        {
            if (_keyboardService != null)
            {
                _keyboardService.KeyboardConnectedChanged -= OnKeyboardConnectedChanged;
                _keyboardService = null;
            }

            if (Application.Current != null)
            {
                Application.Current.RequestedThemeChanged -= OnRequestedThemeChanged;
            }

            PropertyChanged -= OnShellPropertyChanged;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to register for keyboard events: {ex.Message}");
        }
    }

    private void OnKeyboardConnectedChanged(object? sender, bool isConnected)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            _isKeyboardMode = isConnected;
            ConfigureForKeyboardState(isConnected);
        });
    }

    private void ConfigureForKeyboardState(bool hasKeyboard)
    {
        if (hasKeyboard)
            ConfigureKeyboardMode();
        else
            ConfigureTouchMode();
    }

    private void ConfigureKeyboardMode()
    {
        // Prepare borders for keyboard navigation
        var allButtons = new[]
        {
            HomeButton, TimetableButton, AddSQAButton, AddCustomButton,
            GuidesButton, ExportButton, PrivacyButton, AccessibilityButton,
            ReportIssueButton, ThemeToggleButton
        };

        foreach (var button in allButtons)
        {
            if (button != null)
            {
                button.BorderWidth = 2;
                button.BorderColor = Colors.Transparent; // Will be set to blue when focused
            }
        }

        StartFocusButtons();
    }

    private void ConfigureTouchMode()
    {
        // Remove blue borders for touch/mouse
        var allButtons = new[]
        {
            HomeButton, TimetableButton, AddSQAButton, AddCustomButton,
            GuidesButton, ExportButton, PrivacyButton, AccessibilityButton,
            ReportIssueButton, ThemeToggleButton
        };

        foreach (var button in allButtons)
        {
            if (button != null)
            {
                button.BorderWidth = 0;
                button.BorderColor = Colors.Transparent;
            }
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Delay keyboard detection to ensure UI is fully loaded
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await Task.Delay(100); // Small delay to let UI settle
            ConfigureForKeyboardState(_isKeyboardMode);

        });
    }
    /// <summary>
    /// Opens the menu's row at the given index, a MenuItemType's value (Home, Timetable, ... Guides, Export).
    /// </summary>
    public Task NavigateFromMenu(int id)
    {
        string[] routes = { "//home", "timetable", "newsqaexam", "newexam?type=custom", "guide", "export", "privacypolicy", "accessibility" };
        return GoToAsync(routes[id]);
    }

    private void UpdateVersionLabel()
    {
        // Update version label with app version
        var versionString = Constants.APP_MODE == "test"
            ? $"Version : {AppInfo.Current.VersionString}.{AppInfo.Current.BuildString} (test mode)"
            : $"Version : {AppInfo.Current.VersionString}.{AppInfo.Current.BuildString}";

        VersionLabel.Text = versionString;
    }

    private void UpdateThemeToggle()
    {
        try
        {
            // Early exit if Shell is disposed or not ready
            if (Handler == null || Application.Current == null)
                return;

            // Determine if dark theme is currently active
            bool isDark = false;
            if (Preferences.Default.Get("theme", "light") == "auto")
            {
                // For auto mode, check the actual current RequestedTheme which may be overridden by UserAppTheme
                var currentTheme = Application.Current?.RequestedTheme;
                isDark = (currentTheme == AppTheme.Dark);
                System.Diagnostics.Debug.WriteLine($"UpdateThemeToggle: Auto mode, current RequestedTheme={currentTheme}, isDark={isDark}");
            }
            else
            {
                var themePreference = Preferences.Default.Get("theme", "light");
                isDark = (Application.Current?.RequestedTheme == AppTheme.Dark);
                System.Diagnostics.Debug.WriteLine($"UpdateThemeToggle: Manual mode ({themePreference}), isDark={isDark}");
            }

            // Additional null check before UI updates
            if (ThemeToggleIcon != null && ThemeToggleButton != null)
            {
                if (isDark)
                {
                    ThemeToggleIcon.Text = "\uF185"; // Sun icon for light mode
                    ThemeToggleButton.Text = "Use Light Mode";
                }
                else
                {
                    ThemeToggleIcon.Text = "\uF186"; // Moon icon for dark mode
                    ThemeToggleButton.Text = "Use Dark Mode";
                }
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error updating theme toggle: {ex.Message}");
        }
    }

    private void OnShellPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FlyoutIsPresented))
        {
            LogShellFocusState($"Flyout state changed to {FlyoutIsPresented}");
            if (FlyoutIsPresented && _isKeyboardMode)
            {
                // Smoothly transfer focus to the first focusable control
                MainThread.BeginInvokeOnMainThread(async () =>
                {
#if ANDROID
                    var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                    activity?.RunOnUiThread(() =>
                    {
                        try
                        {
                            var decorView = activity.Window?.DecorView;
                            if (decorView != null)
                            {
                                // Find first focusable view in the Flyout (HomeButton)
                                decorView.Focusable = true;
                                decorView.FocusableInTouchMode = true;
                                decorView.RequestFocus();
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Debug.WriteLine($"Failed to smoothly transfer focus: {ex.Message}");
                        }
                    });
#endif
                });
            }
        }
        else if (e.PropertyName == nameof(CurrentPage))
        {
            var currentPageName = CurrentPage?.GetType().Name ?? "Unknown";
            LogShellFocusState($"Current page changed to {currentPageName}");
        }
    }

    private void LogShellFocusState(string context)
    {
        try
        {
            var buttonInfo = new[]
            {
                ("HomeButton", HomeButton),
                ("TimetableButton", TimetableButton),
                ("AddSQAButton", AddSQAButton),
                ("AddCustomButton", AddCustomButton),
                ("ExportButton", ExportButton),
                ("GuidesButton", GuidesButton),
                ("PrivacyButton", PrivacyButton),
                ("AccessibilityButton", AccessibilityButton),
                ("ReportIssueButton", ReportIssueButton),
                ("ThemeToggleButton", ThemeToggleButton)
            };

            foreach (var info in buttonInfo)
            {
                var button = info.Item2;
            }
            var current = CurrentPage;

#if ANDROID
            try
            {
                var decorFocus = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.CurrentFocus;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to log activity focus: {ex.Message}");
            }
#endif
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to log focus state: {ex.Message}");
        }
    }

    private async void OnHomeClicked(object? sender, EventArgs e)
    {
        try
        {

            await Shell.Current.GoToAsync("//home");
            SendFirebaseEvent(MenuItemType.Home);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to home: {ex.Message}");
        }
    }

    private async void OnTimetableClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("timetable");
            SendFirebaseEvent(MenuItemType.Timetable);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to timetable: {ex.Message}");
        }
    }

    private async void OnAddSQAClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("newsqaexam");
            SendFirebaseEvent(MenuItemType.AddELNORIO);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to add ELNORIO exam: {ex.Message}");
        }
    }

    private async void OnAddCustomClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("newexam?type=custom");
            SendFirebaseEvent(MenuItemType.AddCustom);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to add custom exam: {ex.Message}");
        }
    }

    private async void OnGuidesClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("guide");
            SendFirebaseEvent(MenuItemType.Guides);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to guides: {ex.Message}");
        }
    }

    private async void OnExportClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("export");
            SendFirebaseEvent(MenuItemType.Export);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to export: {ex.Message}");
        }
    }

    private async void OnPrivacyPolicyClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("privacypolicy");
            SendFirebaseEvent(MenuItemType.Privacy);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to privacy: {ex.Message}");
        }
    }

    private async void OnAccessibilityClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("accessibility");
            SendFirebaseEvent(MenuItemType.Accessibility);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to accessibility: {ex.Message}");
        }
    }

    private async void OnReportIssueClicked(object? sender, EventArgs e)
    {
        var firebaseEventTracker = ServiceHelper.GetService<FirebaseEventTracker>();
        firebaseEventTracker.SendEvent(FirebaseEvents.REPORT_ISSUE);
        Shell.Current.FlyoutIsPresented = false;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                var appName = AppInfo.Name;
                var versionString = AppInfo.VersionString;
                var build = DeviceInfo.VersionString;
                var osString = DeviceInfo.Platform.ToString();
                var bodystring = string.Format("Type your issue here\n\n\n\n\nApp Name: {0}\nVersion: {1}\nBundle Version: {2}\nOS: {3}\n", appName, versionString, build, osString);

                EmailMessage message = new EmailMessage
                {
                    Subject = $"{appName} - user feedback",
                    Body = bodystring,
                    To = new List<string>() { "feedback@exams.example" },
                };
                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to compose the issue report e-mail: {ex.Message}");
            }
        });
    }

    private async void OnAboutClicked(object? sender, EventArgs e)
    {
        try
        {
            await Shell.Current.GoToAsync("about");
            SendFirebaseEvent(MenuItemType.About);
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (ArgumentNullException)
        {
            Shell.Current.FlyoutIsPresented = false;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to navigate to about: {ex.Message}");
        }
    }

    private async void OnThemeToggleClicked(object? sender, EventArgs e)
    {
        try
        {
            if (Application.Current != null)
            {
                // Toggle between light and dark themes
                var currentTheme = Application.Current.RequestedTheme;
                if (currentTheme == AppTheme.Dark)
                {
                    Application.Current.UserAppTheme = AppTheme.Light;
                    Preferences.Default.Set("theme", "light");
                    SendFirebaseEvent(MenuItemType.Light);
                }
                else
                {
                    Application.Current.UserAppTheme = AppTheme.Dark;
                    Preferences.Default.Set("theme", "dark");
                    SendFirebaseEvent(MenuItemType.Dark);
                }

                Shell.Current.FlyoutIsPresented = false;

                // Show restart prompt instead of trying to force update everything properly
                await Application.Current.MainPage.DisplayAlert(
                    "Theme Changed",
                    "Please restart the app to fully apply the theme change.",
                    "OK"
                );
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to toggle theme: {ex.Message}");
        }
    }

    private void OnVersionLabelPressed(object? sender, EventArgs e)
    {
    }

    private void SendFirebaseEvent(MenuItemType menuType)
    {
        try
        {
            var firebaseEventTracker = ServiceHelper.GetService<FirebaseEventTracker>();
            switch (menuType)
            {
                case MenuItemType.Timetable:
                    firebaseEventTracker.SendEvent(FirebaseEvents.TIMETABLE_CLICKED_HAMBURGER);
                    break;
                case MenuItemType.Guides:
                    firebaseEventTracker.SendEvent(FirebaseEvents.GUIDES_CLICKED_HAMBURGER);
                    break;
                case MenuItemType.Export:
                    firebaseEventTracker.SendEvent(FirebaseEvents.EXPORT_CLICKED_HAMBURGER);
                    break;
                case MenuItemType.Privacy:
                    firebaseEventTracker.SendEvent(FirebaseEvents.PRIVACY_POLICY_VIEWED_HAMBURGER);
                    break;
                case MenuItemType.Accessibility:
                    firebaseEventTracker.SendEvent(FirebaseEvents.ACCESSIBILITY_VIEWED_HAMBURGER);
                    break;
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Failed to send Firebase event: {ex.Message}");
        }
    }

    private void OnMenuItemFocused(object? sender, FocusEventArgs e)
    {
        // This now handles the parent Grid focus - update the border
        if (sender is Grid grid && grid.Parent is Border border)
        {
            // Highlight the border to show focus
            border.Stroke = Colors.Blue;
            border.BackgroundColor = Color.FromArgb("#E3F2FD"); // Light blue background to indicate focus
        }
    }

    private void OnMenuItemUnfocused(object? sender, FocusEventArgs e)
    {
        // This now handles the parent Grid focus - reset the border
        if (sender is Grid grid && grid.Parent is Border border)
        {
            border.Stroke = Colors.Transparent;
            border.BackgroundColor = Color.FromArgb("#FDFCF3"); // Back to original background
        }
    }

    private void OnMenuButtonFocused(object? sender, FocusEventArgs e)
    {
        // Handle actual button focus (for direct button elements when not using Grid wrappers)
        if (sender is Button button)
        {
            // Set button border to blue when focused
            if (_isKeyboardMode)
            {
                // Keyboard mode - just show border focus
                button.BorderColor = Colors.Blue;
                button.BorderWidth = 2;
            }
            else
            {
                // Touch/mouse modes - execute the action
                var now = DateTime.Now;
                if ((now - _lastNavigationTime).TotalMilliseconds < 500)
                    return;

                _lastNavigationTime = now;

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Execute navigation action
                        switch (button.Text)
                        {
                            case "Home":
                                OnHomeClicked(button, EventArgs.Empty);
                                break;
                            case "Timetable":
                                OnTimetableClicked(button, EventArgs.Empty);
                                break;
                            case "Add Qualifications Scotland Exam":
                                OnAddSQAClicked(button, EventArgs.Empty);
                                break;
                            case "Add Custom Exam":
                                OnAddCustomClicked(button, EventArgs.Empty);
                                break;
                            case "Guides":
                                OnGuidesClicked(button, EventArgs.Empty);
                                break;
                            case "Export":
                                OnExportClicked(button, EventArgs.Empty);
                                break;
                            case "Privacy Policy":
                                OnPrivacyPolicyClicked(button, EventArgs.Empty);
                                break;
                            case "Accessibility":
                                OnAccessibilityClicked(button, EventArgs.Empty);
                                break;
                            case "Use Light Mode":
                            case "Use Dark Mode":
                                OnThemeToggleClicked(button, EventArgs.Empty);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine($"Failed to navigate: {ex.Message}");
                    }
                });
            }
        }
    }

    private void OnMenuButtonUnfocused(object? sender, FocusEventArgs e)
    {
        // Handle button focus loss
        if (_isKeyboardMode && sender is Button button)
        {
            // For LeftAlignedButtons, remove border
            button.BorderColor = Colors.Transparent;
            button.BorderWidth = 2; // Keep consistent border width
        }
    }
}
