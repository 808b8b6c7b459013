using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using MyExams.Services;
using MyExams.Views;
using System.Diagnostics;

#if ANDROID
using Android.Views;
#endif

namespace MyExams.Behaviors;

/// <summary>
/// Behavior để handle Hardware Keyboard navigation cho Shell
/// </summary>
public class ShellKeyboardNavigationBehavior : Behavior<Shell>
{
    private Shell? _shell;
    private IKeyboardDetectionService? _keyboardService;
    
    protected override void OnAttachedTo(Shell shell)
    {
        base.OnAttachedTo(shell);
        _shell = shell;
        
        // Lấy keyboard service
        _keyboardService = ServiceHelper.GetService<IKeyboardDetectionService>();
        
        // Subscribe Shell handler changed để setup platform-specific keyboard handling
        shell.HandlerChanged += OnShellHandlerChanged;
        
    }
    
    protected override void OnDetachingFrom(Shell shell)
    {
        base.OnDetachingFrom(shell);
        
        shell.HandlerChanged -= OnShellHandlerChanged;
#if ANDROID
        if (shell.Handler?.PlatformView is global::Android.Views.View androidShellView)
        {
            androidShellView.KeyPress -= OnShellKeyPress;
        }
#endif
        _shell = null;
    }
    
    private void OnShellHandlerChanged(object? sender, EventArgs e)
    {
        if (_shell?.Handler?.PlatformView != null)
        {
            SetupPlatformKeyboardHandling();
        }
    }
    
    private void SetupPlatformKeyboardHandling()
    {
        try
        {
#if ANDROID
            if (_shell?.Handler?.PlatformView is global::Android.Views.View androidShellView)
            {
                androidShellView.Focusable = true;
                androidShellView.FocusableInTouchMode = true;
                androidShellView.KeyPress -= OnShellKeyPress;
                androidShellView.KeyPress += OnShellKeyPress;
            }
#endif
        }
        catch (Exception)
        {
        }
    }
    
#if ANDROID
    private void OnShellKeyPress(object? sender, global::Android.Views.View.KeyEventArgs e)
    {
        if (_keyboardService?.IsKeyboardMode != true)
            return;
            
        if (e.Event?.Action == KeyEventActions.Down)
        {
            switch (e.KeyCode)
            {
                case Keycode.F1: // F1 - Toggle menu
                case Keycode.Menu: // Menu key - Toggle menu
                case Keycode.M: // Ctrl+M - Menu shortcut
                    if (e.Event.IsCtrlPressed || e.KeyCode == Keycode.F1 || e.KeyCode == Keycode.Menu)
                    {
                        HandleMenuToggle();
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                    break;
                    
                case Keycode.Escape: // ESC - Close menu
                    HandleEscapeKey();
                    e.Handled = true;
                    break;
                    
                case Keycode.Tab: // Tab navigation
                    if (e.Event.IsCtrlPressed)
                    {
                        // Ctrl+Tab - Switch between menu and content
                        HandleGlobalTabNavigation(e.Event.IsShiftPressed);
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                    break;
                    
                default:
                    e.Handled = false;
                    break;
            }
        }
    }
#endif
    
    private void HandleMenuToggle()
    {
        if (_shell == null)
            return;
            
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                var isOpen = _shell.FlyoutIsPresented;
                _shell.FlyoutIsPresented = !isOpen;
                
                if (!isOpen)
                {
                    // Khi mở menu, focus vào menu đầu tiên sau một chút delay
                    Task.Delay(300).ContinueWith(_ =>
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            FocusFirstMenuItem();
                        });
                    });
                }
            }
            catch (Exception)
            {
            }
        });
    }
    
    private void HandleEscapeKey()
    {
        if (_shell == null)
            return;
            
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // Nếu menu đang mở, đóng menu và focus vào trang hiện tại
                if (_shell.FlyoutIsPresented)
                {
                    _shell.FlyoutIsPresented = false;
                    FocusCurrentPageContent();
                }
                else
                {
                    // Nếu menu đóng, focus vào content trang hiện tại
                    FocusCurrentPageContent();
                }
            }
            catch (Exception)
            {
            }
        });
    }
    
    private void HandleGlobalTabNavigation(bool isShiftPressed)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                if (_shell?.FlyoutIsPresented == true)
                {
                    // Menu đang mở - navigate trong menu
                    NavigateWithinFlyout(isShiftPressed);
                }
                else
                {
                    // Menu đóng
                    if (isShiftPressed)
                    {
                        // Shift+Tab từ content -> mở menu
                        _shell.FlyoutIsPresented = true;
                        Task.Delay(300).ContinueWith(_ =>
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                FocusFirstMenuItem();
                            });
                        });
                    }
                    else
                    {
                        FocusCurrentPageContent();
                    }
                }
            }
            catch (Exception)
            {
            }
        });
    }
    
    private void FocusFirstMenuItem()
    {
        try
        {
            var homeButton = _shell?.FindByName("HomeButton") as Button;
            if (homeButton != null)
            {
                homeButton.Focus();
            }
        }
        catch (Exception)
        {
        }
    }
    
    private void FocusCurrentPageContent()
    {
        try
        {
            var currentPage = _shell?.CurrentPage;
            if (currentPage != null)
            {
                // Special handling for HomePage - delegate to HomePage's FocusMainContent method
                if (currentPage is HomePage homePage)
                {
                    homePage.FocusMainContent();
                    return;
                }

                // Tìm ListView hoặc focusable element trong trang hiện tại
                var listView = currentPage.FindByName<ListView>("HomepageListView") ??
                              currentPage.FindByName<ListView>("ListView") ??
                              currentPage.FindByName<ListView>("MainListView");
                              
                if (listView != null)
                {
                    listView.Focus();
                }
                else
                {
                    // Fallback - focus vào chính trang
                    currentPage.Focus();
                }
            }
        }
        catch (Exception)
        {
        }
    }
    
    private void NavigateWithinFlyout(bool isShiftPressed)
    {
        // Moves focus to the next menu row (Shift: the previous), wrapping at either end
        var buttons = (_shell?.FlyoutContent as Element)?.GetVisualTreeDescendants().OfType<Button>().ToList();
        if (buttons == null || buttons.Count == 0)
            return;
        var index = buttons.FindIndex(button => button.IsFocused);
        buttons[(index + (isShiftPressed ? buttons.Count - 1 : 1)) % buttons.Count].Focus();
    }

}
