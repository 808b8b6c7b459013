namespace MyExams.Services
{
    /// <summary>
    /// Coordinates keyboard focus between the current page and the toolbar's menu button: the toolbar
    /// realm starts when the button takes focus, and Tab or Escape there hands focus back to the page.
    /// </summary>
    public class AndroidFocusManager
    {
        IFocusCoordinatedPage? _currentPage;
        List<View> _pageElements = new List<View>();
        object? _toolbarElement;

        public static AndroidFocusManager Instance { get; } = new AndroidFocusManager();

        public FocusRealm CurrentRealm { get; private set; } = FocusRealm.Page;

        public event EventHandler<FocusRealmChangedEventArgs>? FocusRealmChanged;

        public void RegisterCurrentPage(IFocusCoordinatedPage page) => _currentPage = page;

        public void RegisterPageElements(List<View> elements) => _pageElements = elements;

        public void RegisterToolbarElement(object element)
        {
            if (element == _toolbarElement)
                return;
#if ANDROID
            if (_toolbarElement is Android.Views.View previous)
            {
                previous.FocusChange -= OnToolbarFocusChange;
                previous.KeyPress -= OnToolbarKeyPress;
            }
            if (element is Android.Views.View view)
            {
                view.FocusChange += OnToolbarFocusChange;
                view.KeyPress += OnToolbarKeyPress;
            }
#endif
            _toolbarElement = element;
        }

        public bool MoveFocusToToolbar()
        {
#if ANDROID
            if (_toolbarElement is Android.Views.View view && view.RequestFocus())
            {
                SetRealm(FocusRealm.Toolbar);
                return true;
            }
#endif
            return false;
        }

#if ANDROID
        void OnToolbarFocusChange(object? sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                SetRealm(FocusRealm.Toolbar);
        }

        void OnToolbarKeyPress(object? sender, Android.Views.View.KeyEventArgs e)
        {
            e.Handled = false;
            if (CurrentRealm != FocusRealm.Toolbar || e.Event?.Action != Android.Views.KeyEventActions.Down)
                return;
            if (e.KeyCode == Android.Views.Keycode.Tab || e.KeyCode == Android.Views.Keycode.Escape)
            {
                SetRealm(FocusRealm.Page);
                _currentPage?.OnFocusReturnFromToolbar();
                e.Handled = true;
            }
        }
#endif

        void SetRealm(FocusRealm realm)
        {
            if (CurrentRealm == realm)
                return;
            CurrentRealm = realm;
            FocusRealmChanged?.Invoke(this, new FocusRealmChangedEventArgs(realm));
        }
    }
}
