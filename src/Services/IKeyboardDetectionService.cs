namespace MyExams.Services;

/// <summary>
/// Definition of keyboard focus realms for proper ESC handling.
/// </summary>
public enum FocusRealm
{
    /// <summary>
    /// Page is the realm where Escape returns focus to the current page's content; Toolbar marks
    /// focus held by the toolbar, which hands it back to the page through
    /// IFocusCoordinatedPage.OnFocusReturnFromToolbar.
    /// </summary>
    Page,
    Toolbar
}

/// <summary>
/// Interface for detecting keyboard connection and input mode.
/// </summary>
public interface IKeyboardDetectionService
{
    /// <summary>
    /// Gets a value indicating whether a hardware keyboard is connected.
    /// </summary>
    bool IsKeyboardConnected { get; }
    
    /// <summary>
    /// Gets a value indicating whether the app is in keyboard input mode.
    /// </summary>
    bool IsKeyboardMode { get; }
    
    /// <summary>
    /// Event raised when keyboard mode changes.
    /// </summary>
    event EventHandler<bool>? KeyboardModeChanged;
    
    /// <summary>
    /// Event raised when keyboard connection status changes.
    /// </summary>
    event EventHandler<bool>? KeyboardConnectedChanged;
    
    /// <summary>
    /// Reports that a control gained or lost keyboard focus.
    /// </summary>
    void NotifyKeyboardFocusChanged(bool hasFocus);
    
    /// <summary>
    /// Manually set keyboard mode (for testing purposes).
    /// </summary>
    void SetKeyboardMode(bool isKeyboardMode);
}
