using Microsoft.Maui.Controls;
using MyExams.Services;

namespace MyExams.Views;

/// <summary>
/// Base class for pages that support keyboard navigation and accessibility features
/// </summary>
public abstract class BaseAccessiblePage : ContentPage
{
    /// <summary>
    /// Get keyboard detection service
    /// </summary>
    protected IKeyboardDetectionService KeyboardService { get; private set; }

    /// <summary>
    /// Checks if keyboard mode is active
    /// </summary>
    protected bool IsKeyboardMode => KeyboardService?.IsKeyboardMode ?? false;

    /// <summary>
    /// Checks if keyboard is connected
    /// </summary>
    protected bool IsKeyboardConnected => KeyboardService?.IsKeyboardConnected ?? false;

    private bool _isFocusTrackingSetUp;

    public BaseAccessiblePage()
    {
        InitializeKeyboardService();
    }

    /// <summary>
    /// Initializes keyboard detection service
    /// </summary>
    private void InitializeKeyboardService()
    {
        // Failures here are swallowed so that page construction never fails because of keyboard
        // detection.
        try
        {
            // If the service cannot be resolved, KeyboardService stays null and every keyboard
            // property reports false.
            KeyboardService = ServiceHelper.GetService<IKeyboardDetectionService>();
            if (KeyboardService != null)
            {
                // The service holds these handlers while the page shows; OnDisappearing removes
                // them, so a closed page is not kept reachable by the service.
                KeyboardService.KeyboardConnectedChanged += OnKeyboardConnectedChanged;
                KeyboardService.KeyboardModeChanged += OnKeyboardModeChanged;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Handles keyboard connection change
    /// </summary>
    protected virtual void OnKeyboardConnectedChanged(object sender, bool isConnected)
    {
        ConfigureForKeyboardConnection(isConnected);
    }

    /// <summary>
    /// Handles keyboard mode change
    /// </summary>
    protected virtual void OnKeyboardModeChanged(object sender, bool isKeyboardMode)
    {
        ConfigureForKeyboardMode(isKeyboardMode);
    }

    /// <summary>
    /// Configures page for keyboard connection state
    /// </summary>
    protected virtual void ConfigureForKeyboardConnection(bool isConnected)
    {
        if (isConnected && KeyboardService != null)
        {
            // A connected keyboard always turns keyboard mode on; a disconnect never turns it off
            // here.
            KeyboardService.SetKeyboardMode(true);
        }
    }

    /// <summary>
    /// Configures page for keyboard mode state
    /// </summary>
    protected virtual void ConfigureForKeyboardMode(bool isKeyboardMode)
    {
        // Update UI to show keyboard navigation state
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UpdateAccessibilityVisualState(isKeyboardMode);
        });
    }

    /// <summary>
    /// Updates visual state for accessibility
    /// </summary>
    protected virtual void UpdateAccessibilityVisualState(bool isKeyboardMode)
    {
    }

    /// <summary>
    /// Helper method to notify keyboard service about focus changes
    /// </summary>
    protected void NotifyKeyboardFocus(bool hasFocus)
    {
        KeyboardService?.NotifyKeyboardFocusChanged(hasFocus);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Set up on the first appearance only, so a return to the page adds no second set of
        // Focused, Unfocused, FocusChange and KeyPress handlers.
        if (!_isFocusTrackingSetUp)
        {
            _isFocusTrackingSetUp = true;
            SetupFocusTracking();
        }

        if (KeyboardService != null)
        {
            // Subscribes again after OnDisappearing removed the handlers; removing first keeps
            // the constructor's subscription from being doubled.
            KeyboardService.KeyboardConnectedChanged -= OnKeyboardConnectedChanged;
            KeyboardService.KeyboardConnectedChanged += OnKeyboardConnectedChanged;
            KeyboardService.KeyboardModeChanged -= OnKeyboardModeChanged;
            KeyboardService.KeyboardModeChanged += OnKeyboardModeChanged;
            // Re-applies the current service state, since change events raised while the page was
            // hidden may have been missed.
            ConfigureForKeyboardConnection(KeyboardService.IsKeyboardConnected);
            ConfigureForKeyboardMode(KeyboardService.IsKeyboardMode);
        }
    }

    /// <summary>
    /// Sets up tracking for focus changes on this page
    /// </summary>
    private void SetupFocusTracking()
    {
        try
        {
            // Track page focus events
            this.Focused += (s, e) =>
            {
                LogPageFocusState("Page gained focus");
            };

            this.Unfocused += (s, e) =>
            {
                LogPageFocusState("Page lost focus");
            };

            // Track platform-specific focus events
            SetupAndroidFocusTracking();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Sets up Android-specific focus tracking for better focus management
    /// </summary>
    private void SetupAndroidFocusTracking()
    {
        try
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The 500 ms wait gives the handler time to be attached; if Handler is still null
                // afterwards, no Android listeners are added for this appearance.
                await Task.Delay(500);

#if ANDROID
                if (Handler?.PlatformView is Android.Views.View platformView)
                {
                    platformView.FocusChange += (s, e) =>
                    {
                        if (e.HasFocus)
                        {
                            LogPageFocusState("Android view gained focus");
                        }
                    };

                    platformView.KeyPress += (s, e) =>
                    {
                        if (e.KeyCode == Android.Views.Keycode.Tab)
                        {
                            LogPageFocusState($"Before Tab navigation on {this.GetType().Name}");

                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                // The 100 ms delay lets the focus move finish before the state is
                                // logged again.
                                await Task.Delay(100);
                                LogPageFocusState($"After Tab navigation on {this.GetType().Name}");
                            });
                        }
                        // Leaving Handled false lets Android keep processing Tab, so focus still
                        // moves to the next view.
                        e.Handled = false;
                    };
                }
#endif
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Logs current focus state for debugging
    /// </summary>
    protected virtual void LogPageFocusState(string context)
    {
        try
        {
            LogFocusableElements();

#if ANDROID
            if (Handler?.PlatformView is Android.Views.View platformView)
            {
                var currentFocus = Platform.CurrentActivity?.CurrentFocus;
            }
#endif
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Logs information about focusable elements on the page
    /// </summary>
    private void LogFocusableElements()
    {
        try
        {
            var testTabButton = this.FindByName<Button>("TestTabButton");
            var testKeyboardButton = this.FindByName<Button>("TestKeyboardButton");
            var testKeyboardButton2 = this.FindByName<Button>("TestKeyboardButton2");

            // Reads "HomepageListView" by name; on pages without it, FindByName returns null and
            // this step is skipped.
            var listView = this.FindByName<ListView>("HomepageListView");
            if (listView?.SelectedItem != null)
            {
                // dynamic binding requires the selected item to expose Title; otherwise the
                // exception is caught below.
                dynamic selectedItem = listView.SelectedItem;
                var title = selectedItem?.Title;
            }

        }
        catch (Exception)
        {
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (KeyboardService != null)
        {
            KeyboardService.KeyboardConnectedChanged -= OnKeyboardConnectedChanged;
            KeyboardService.KeyboardModeChanged -= OnKeyboardModeChanged;
        }
    }

    /// <summary>
    /// Unsubscribes as OnDisappearing does, for a page that is finalized.
    /// </summary>
    ~BaseAccessiblePage()
    {
        if (KeyboardService != null)
        {
            KeyboardService.KeyboardConnectedChanged -= OnKeyboardConnectedChanged;
            KeyboardService.KeyboardModeChanged -= OnKeyboardModeChanged;
        }
    }
}
