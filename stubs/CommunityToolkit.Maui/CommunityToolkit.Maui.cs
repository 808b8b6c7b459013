// Stand-in for CommunityToolkit.Maui, which no registry here serves: StatusBarBehavior (its colour kept on
// the stand-in activity's window), StatusBarStyle, Popup with ShowPopup(this Page, Popup), and
// UseMauiCommunityToolkit. Nothing is drawn.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder untouched, while the real toolkit registers its handlers and
        /// services here.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle
    {
        Default,
        LightContent,
        DarkContent
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class StatusBarBehavior : Behavior<Page>
    {
        public Color StatusBarColor { get; set; } = Colors.Transparent;

        public CommunityToolkit.Maui.Core.StatusBarStyle StatusBarStyle { get; set; }

        protected override void OnAttachedTo(Page page)
        {
            base.OnAttachedTo(page);
            var window = Platform.CurrentActivity?.Window;
            if (window != null)
            {
                window.StatusBarColor = StatusBarColor;
                window.StatusBarStyle = StatusBarStyle.ToString();
            }
        }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public event EventHandler? Closed;

        /// <summary>The popups on screen, the newest last.</summary>
        public static IReadOnlyList<Popup> Shown => PopupExtensions.Shown.ToList();

        public Task CloseAsync(CancellationToken token = default)
        {
            if (PopupExtensions.Shown.Remove(this))
                Closed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }

    public static class PopupExtensions
    {
        internal static readonly List<Popup> Shown = new();

        public static void ShowPopup(this Page page, Popup popup)
        {
            popup.Parent = page;
            Shown.Add(popup);
        }
    }
}
