using System;
#if ANDROID
using Android.Views;
#endif
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
#if ANDROID
using View = Android.Views.View;
#endif

namespace MyExams;

public partial class AppShell : Shell
{
    /// <summary>
    /// Runs fire-and-forget as async void, so callers cannot await it; every failure after the
    /// delay is swallowed by the empty catch, leaving focus wherever it was.
    /// </summary>
    private async void StartFocusButtons()
    {
        // Wait for UI to be fully rendered
        await Task.Delay(300);

        try
        {
            // Defensive check: Ensure controls are fully initialized
            if (HomeButton is null)
                return;

            // Try to give HomeButton the focus
            if (!HomeButton.Focus())
            {
#if ANDROID
                // If focus fails, try requesting focus one more time through the native view
                var nativeView = HomeButton.Handler?.PlatformView as View;
                // The cast yields null when the handler is missing or the platform view is not an
                // Android View, and then no fallback is attempted.
                if (nativeView is not null)
                {
                    // Both flags are set before RequestFocus because an unfocusable view makes
                    // RequestFocus return false, and without touch-mode focus the request fails
                    // while the device is in touch mode.
                    nativeView.Focusable = true;
                    nativeView.FocusableInTouchMode = true;
                    if (nativeView.RequestFocus())
                    {
                        // Announced only when the native fallback succeeds, so a successful
                        // HomeButton.Focus() produces no spoken message.
                        nativeView.AnnounceForAccessibility("Home button focused. Press Enter to navigate to home.");
                    }            
                }
#endif
            }

#if ANDROID
            // Get and configure all button views safely
            // Use ?.Handler?.PlatformView to handle null cases
            var timetableView = TimetableButton?.Handler?.PlatformView as View;
            // Each button below gets the same two flags independently, so a missing handler on one
            // button does not stop the rest from being made focusable.
            if (timetableView is not null)
            {
                timetableView.Focusable = true;
                timetableView.FocusableInTouchMode = true;
            }

            var addSQAView = AddSQAButton?.Handler?.PlatformView as View;
            if (addSQAView is not null)
            {
                addSQAView.Focusable = true;
                addSQAView.FocusableInTouchMode = true;
            }

            var addCustomView = AddCustomButton?.Handler?.PlatformView as View;
            if (addCustomView is not null)
            {
                addCustomView.Focusable = true;
                addCustomView.FocusableInTouchMode = true;
            }

            var guidesView = GuidesButton?.Handler?.PlatformView as View;
            if (guidesView is not null)
            {
                guidesView.Focusable = true;
                guidesView.FocusableInTouchMode = true;
            }

            var exportView = ExportButton?.Handler?.PlatformView as View;
            if (exportView is not null)
            {
                exportView.Focusable = true;
                exportView.FocusableInTouchMode = true;
            }

            var privacyView = PrivacyButton?.Handler?.PlatformView as View;
            if (privacyView is not null)
            {
                privacyView.Focusable = true;
                privacyView.FocusableInTouchMode = true;
            }

            var accessibilityView = AccessibilityButton?.Handler?.PlatformView as View;
            if (accessibilityView is not null)
            {
                accessibilityView.Focusable = true;
                accessibilityView.FocusableInTouchMode = true;
            }

            var reportIssueView = ReportIssueButton?.Handler?.PlatformView as View;
            if (reportIssueView is not null)
            {
                reportIssueView.Focusable = true;
                reportIssueView.FocusableInTouchMode = true;
            }

            var themeView = ThemeToggleButton?.Handler?.PlatformView as View;
            if (themeView is not null)
            {
                themeView.Focusable = true;
                themeView.FocusableInTouchMode = true;
            }
#endif
        }
        catch (Exception)
        {
        }
    }
}
