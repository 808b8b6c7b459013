// Stand-in for Mopups (assembly Mopups), which no registry here serves: PopupPage, MopupService.Instance
// with a real stack of popups shown over the app, and ConfigureMopups. Nothing is drawn.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Mopups.Services
{
    public class MopupService
    {
        readonly List<Mopups.Pages.PopupPage> _stack = new();

        public static MopupService Instance { get; } = new();

        public IReadOnlyList<Mopups.Pages.PopupPage> PopupStack => _stack.ToList();

        public Task PushAsync(Mopups.Pages.PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            _stack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count > 0)
                Remove(_stack[^1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (_stack.Count > 0)
                Remove(_stack[^1]);
            return Task.CompletedTask;
        }

        void Remove(Mopups.Pages.PopupPage page)
        {
            _stack.Remove(page);
            page.Parent = null;
        }
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged in this stub, whereas Mopups registers its lifecycle
        /// handlers here, such as the one that passes Android's back button to the top popup.
        /// </summary>
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}
