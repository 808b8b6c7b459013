// Stand-in for the AndroidX bindings (AppCompat, RecyclerView): the activity base, the toolbar and a list
// view whose layout manager keeps a scroll position. Nothing is drawn.
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context? context) : base(context)
        {
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : Android.Views.ViewGroup
    {
        LayoutManager? _layoutManager;
        Adapter? _adapter;

        public RecyclerView(Context? context) : base(context)
        {
        }

        public bool HasFixedSize { get; set; }

        public ItemAnimator? Animator { get; private set; } = new ItemAnimator();

        public void SetItemAnimator(ItemAnimator? animator) => Animator = animator;

        public LayoutManager? GetLayoutManager() => _layoutManager;

        public void SetLayoutManager(LayoutManager? layoutManager)
        {
            _layoutManager = layoutManager;
            if (layoutManager != null)
                layoutManager.RecyclerView = this;
        }

        public Adapter? GetAdapter() => _adapter;

        public void SetAdapter(Adapter? adapter) => _adapter = adapter;

        public class ItemAnimator : Java.Lang.Object
        {
        }

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView? RecyclerView { get; set; }
        }
    }

    /// <summary>
    /// With no screen, a screenful of rows from the scroll position counts as fully visible; ScrollToPosition
    /// scrolls the least that brings the row asked for on screen, and not at all for a row already there.
    /// </summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        const int RowsOnScreen = 8;
        int _firstPosition;

        public LinearLayoutManager(Context? context)
        {
        }

        public int FindFirstCompletelyVisibleItemPosition()
        {
            var count = RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            return count == 0 ? -1 : Math.Min(_firstPosition, count - 1);
        }

        public void ScrollToPosition(int position)
        {
            if (position < _firstPosition)
                _firstPosition = Math.Max(0, position);
            else if (position >= _firstPosition + RowsOnScreen)
                _firstPosition = position - RowsOnScreen + 1;
        }
    }
}
