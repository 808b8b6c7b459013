// Stand-in for Android.Views and Android.Widget (Mono.Android): a view tree with focus, key events and
// the few widgets that the app meets. Nothing is drawn.
using Android.Content;

namespace Android.Views
{
    public interface IViewParent
    {
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        NoHideDescendants = 4
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 0x20000,
        AfterDescendants = 0x40000,
        BlocksDescendants = 0x60000
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        DpadCenter = 23,
        M = 41,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Menu = 82,
        Escape = 111,
        F1 = 131,
        F10 = 140
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code, bool ctrl = false, bool shift = false)
        {
            Action = action;
            KeyCode = code;
            IsCtrlPressed = ctrl;
            IsShiftPressed = shift;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public bool IsCtrlPressed { get; }

        public bool IsShiftPressed { get; }
    }

    public class View : Java.Lang.Object
    {
        /// <summary>The one view that holds focus on the device's screen.</summary>
        static View? s_focused;

        public View(Context? context)
        {
            Context = context;
        }

        public Context? Context { get; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public ViewStates Visibility { get; set; }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public Android.Graphics.Color? BackgroundColor { get; private set; }

        public IViewParent? Parent { get; internal set; }

        public View RootView => Parent is View parent ? parent.RootView : this;

        public bool IsFocused => s_focused == this;

        internal static View? FocusedView => s_focused;

        public event EventHandler<KeyEventArgs>? KeyPress;

        public event EventHandler<FocusChangeEventArgs>? FocusChange;

        public event EventHandler? Click;

        /// <summary>
        /// This stub keeps focus in one static field for all views. It does not check
        /// FocusableInTouchMode or whether the view's parents are visible, as Android does.
        /// </summary>
        public virtual bool RequestFocus()
        {
            if (!Focusable || !Enabled || Visibility != ViewStates.Visible)
                return false;
            if (s_focused == this)
                return true;
            var previous = s_focused;
            s_focused = this;
            previous?.FocusChange?.Invoke(previous, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (s_focused != this)
                return;
            s_focused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public void AnnounceForAccessibility(string? text) => Android.StandIn.Phone.Show("announce", text ?? "");

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;

        /// <summary>
        /// Hands a key to this view's key listener; true when it was handled. A confirm key's key-down that the
        /// listener leaves unhandled performs the click of a clickable, enabled view, once for the press.
        /// </summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            var handler = KeyPress;
            if (handler != null)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                handler(this, args);
                if (args.Handled)
                    return true;
            }
            // The click happens here on the confirm key's key-down; Android performs it on key-up.
            if (e.Action == KeyEventActions.Down && e.KeyCode is Keycode.Enter or Keycode.DpadCenter or Keycode.Space && Clickable && Enabled)
            {
                PerformClick();
                return true;
            }
            return false;
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent? e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }

            public Keycode KeyCode { get; }

            public KeyEvent? Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new();

        public ViewGroup(Context? context) : base(context)
        {
        }

        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

        public virtual int ChildCount => _children.Count;

        public virtual View? GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            // This stub takes a child that already has a parent without error and keeps it in the
            // old parent's list too; Android throws in that case.
            child.Parent = this;
            _children.Add(child);
        }

        /// <summary>Gives focus to this group or a descendant, in the order that DescendantFocusability names.</summary>
        public override bool RequestFocus()
        {
            return DescendantFocusability switch
            {
                DescendantFocusability.BlocksDescendants => base.RequestFocus(),
                DescendantFocusability.AfterDescendants => RequestChildFocus() || base.RequestFocus(),
                _ => base.RequestFocus() || RequestChildFocus()
            };
        }

        bool RequestChildFocus()
        {
            if (Visibility != ViewStates.Visible)
                return false;
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i)?.RequestFocus() == true)
                    return true;
            }
            return false;
        }
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>The decor view holds the activity's content and, as Android's window sets it, gives focus to its descendants first.</summary>
        public Window(Context context) => DecorView = new ViewGroup(context) { DescendantFocusability = DescendantFocusability.AfterDescendants };

        public ViewGroup DecorView { get; }

        /// <summary>The status bar's colour and style, as the app last set them.</summary>
        public object? StatusBarColor { get; set; }

        public string? StatusBarStyle { get; set; }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context? context) : base(context)
        {
        }

        public string? Text { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context? context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Context? context) : base(context)
        {
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context? context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }
    }
}
