namespace MyExams.Services;

/// <summary>
/// Page interface implemented by pages that need explicit focus coordination from the shell or toolbar.
/// </summary>
public interface IFocusCoordinatedPage
{
    /// <summary>
    /// Invoked when the toolbar releases focus back to the page.
    /// </summary>
    void OnFocusReturnFromToolbar();
}
