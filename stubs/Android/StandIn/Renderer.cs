// Stand-in for MAUI's Android renderer: handlers that give every view a stand-in Android view as its
// PlatformView, in a parent/child tree that follows the MAUI tree. The Shell's view holds a Toolbar with
// its navigation (menu) button, the flyout while it is open, and the current page; a ListView gets a
// RecyclerView with a LinearLayoutManager. MAUI's Focus request maps to RequestFocus, a focus change
// on a view sets the element's IsFocused, and a button's click raises its Clicked. Nothing is drawn.
using Android.Content;
using Android.StandIn;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Microsoft.Maui
{
    sealed class StandInHandlersFactory : IMauiHandlersFactory
    {
        readonly IMauiHandlersFactory _factory;

        public StandInHandlersFactory(IMauiHandlersFactory factory) => _factory = factory;

        public Type? GetHandlerType(Type iview) =>
            typeof(IWindow).IsAssignableFrom(iview) ? typeof(StandInWindowHandler)
            : typeof(IView).IsAssignableFrom(iview) ? typeof(StandInViewHandler)
            : _factory.GetHandlerType(iview);

        public IElementHandler? GetHandler(Type type) =>
            typeof(IWindow).IsAssignableFrom(type) ? new StandInWindowHandler()
            : typeof(IView).IsAssignableFrom(type) ? new StandInViewHandler()
            : _factory.GetHandler(type);

        public IElementHandler? GetHandler<T>() where T : IElement => GetHandler(typeof(T));

        public IMauiHandlersCollection GetCollection() => _factory.GetCollection();

        public object? GetService(Type serviceType) => _factory.GetService(serviceType);
    }

    sealed class StandInWindowHandler : ElementHandler<IWindow, object>
    {
        public StandInWindowHandler() : base(new PropertyMapper<IWindow, StandInWindowHandler>(), new CommandMapper<IWindow, StandInWindowHandler>())
        {
        }

        protected override object CreatePlatformElement() => Phone.CurrentActivity?.Window ?? new object();
    }

    sealed class StandInViewHandler : ViewHandler<IView, AView>
    {
        static readonly PropertyMapper<IView, StandInViewHandler> s_mapper = new()
        {
            [nameof(IText.Text)] = (handler, view) =>
            {
                if (handler.PlatformView is Android.Widget.TextView text && view is IText source)
                    text.Text = source.Text;
            },
            [nameof(IView.Visibility)] = (handler, view) =>
                handler.PlatformView.Visibility = view.Visibility == Visibility.Visible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone,
            [nameof(IView.IsEnabled)] = (handler, view) => handler.PlatformView.Enabled = view.IsEnabled
        };

        static readonly CommandMapper<IView, StandInViewHandler> s_commands = new()
        {
            [nameof(IView.Focus)] = (handler, view, args) =>
            {
                var focused = handler.PlatformView.RequestFocus();
                if (args is FocusRequest request)
                {
                    request.IsFocused = focused;
                    request.TrySetResult(focused);
                }
            }
        };

        public StandInViewHandler() : base(s_mapper, s_commands)
        {
        }

        static Context Context => Android.App.Application.Context;

        protected override AView CreatePlatformView() => VirtualView switch
        {
            Shell shell => new ShellView(this, shell),
            ListView list => new ListRecyclerView(list),
            IButton or IImageButton => new Android.Widget.Button(Context),
            IText => new Android.Widget.TextView(Context),
            IContentView or ILayout or IScrollView or Page => new ElementViewGroup(this),
            _ => new AView(Context)
        };

        protected override void ConnectHandler(AView platformView)
        {
            base.ConnectHandler(platformView);
            platformView.FocusChange += OnFocusChange;
            platformView.Click += OnClick;
        }

        protected override void DisconnectHandler(AView platformView)
        {
            platformView.FocusChange -= OnFocusChange;
            platformView.Click -= OnClick;
            base.DisconnectHandler(platformView);
        }

        void OnFocusChange(object? sender, AView.FocusChangeEventArgs e) => VirtualView.IsFocused = e.HasFocus;

        // As MAUI's ButtonHandler: the platform button's click is the Button's Clicked
        void OnClick(object? sender, EventArgs e) => (VirtualView as IButton)?.Clicked();

        internal AView? PlatformOf(object? element) =>
            element is IView view && MauiContext != null ? view.ToPlatform(MauiContext) as AView : null;
    }

    /// <summary>A group whose children are the platform views of the element's visual children, as they are now.</summary>
    class ElementViewGroup : AViewGroup
    {
        readonly StandInViewHandler _handler;

        public ElementViewGroup(StandInViewHandler handler) : base(Android.App.Application.Context) => _handler = handler;

        protected StandInViewHandler Handler => _handler;

        protected virtual IEnumerable<AView> Children =>
            ((IVisualTreeElement)_handler.VirtualView).GetVisualChildren().Select(_handler.PlatformOf).OfType<AView>();

        List<AView> Current()
        {
            var children = Children.ToList();
            foreach (var child in children)
                child.Parent = this;
            return children;
        }

        public override int ChildCount => Current().Count;

        public override AView? GetChildAt(int index)
        {
            var children = Current();
            return index >= 0 && index < children.Count ? children[index] : null;
        }
    }

    /// <summary>
    /// The Shell's view: the current page, the flyout while it is open, and the toolbar with its menu
    /// button. As with Android's fragments, the current page is attached at the next layout pass, after
    /// the navigation that chose it.
    /// </summary>
    sealed class ShellView : ElementViewGroup
    {
        readonly Shell _shell;
        AView? _page;
        readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;
        readonly AViewGroup _flyout;

        public ShellView(StandInViewHandler handler, Shell shell) : base(handler)
        {
            _shell = shell;
            _toolbar = new AndroidX.AppCompat.Widget.Toolbar(Context);
            var menuButton = new Android.Widget.ImageButton(Context);
            menuButton.Click += (s, e) => _shell.FlyoutIsPresented = !_shell.FlyoutIsPresented;
            _toolbar.AddView(menuButton);
            _flyout = new FlyoutView(handler, shell);
            shell.Navigated += (s, e) => Looper.Main.Post(() => Layout(this));
            shell.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Shell.FlyoutIsPresented))
                    Looper.Main.Post(() => Layout(this));
            };
        }

        /// <summary>A layout pass: every view in the tree is reached, so each element on screen has its handler.</summary>
        public static void Layout(AView view)
        {
            if (view is ShellView shell)
            {
                (shell._shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();
                shell._page = shell.Handler.PlatformOf(shell._shell.CurrentPage);
            }
            if (view is AViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    if (group.GetChildAt(i) is { } child)
                        Layout(child);
                }
            }
        }

        protected override IEnumerable<AView> Children
        {
            get
            {
                if (_page != null)
                    yield return _page;
                if (_shell.FlyoutIsPresented)
                    yield return _flyout;
                yield return _toolbar;
            }
        }

        sealed class FlyoutView : ElementViewGroup
        {
            readonly Shell _shell;

            public FlyoutView(StandInViewHandler handler, Shell shell) : base(handler) => _shell = shell;

            protected override IEnumerable<AView> Children =>
                Handler.PlatformOf(_shell.FlyoutContent) is { } content ? new[] { content } : Array.Empty<AView>();
        }
    }

    /// <summary>The text sizes that Android gives MAUI's named font sizes, in device-independent units.</summary>
    sealed class StandInFontNamedSizeService : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Caption => 12,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => 14
        };
    }

    /// <summary>A ListView's RecyclerView: its adapter counts the rows (and group headers) of the list as it is now.</summary>
    sealed class ListRecyclerView : RecyclerView
    {
        public ListRecyclerView(ListView list) : base(Android.App.Application.Context)
        {
            SetLayoutManager(new LinearLayoutManager(Context));
            SetAdapter(new RowsAdapter(list));
        }

        sealed class RowsAdapter : Adapter
        {
            readonly ListView _list;

            public RowsAdapter(ListView list) => _list = list;

            public override int ItemCount => _list.ItemsSource?.Cast<object>()
                .Sum(item => _list.IsGroupingEnabled && item is System.Collections.IEnumerable group ? 1 + group.Cast<object>().Count() : 1) ?? 0;
        }
    }
}
