namespace MyExams.Behaviors;

/// <summary>
/// Keeps a current row for keyboard users: Up and Down move it without selecting, and selecting the
/// current row raises the list's ItemSelected as a tap would.
/// </summary>
public class ListViewKeyboardBehavior : Behavior<ListView>
{
    public static readonly BindableProperty IsKeyboardModeProperty =
        BindableProperty.Create(nameof(IsKeyboardMode), typeof(bool), typeof(ListViewKeyboardBehavior), false);

    public static readonly BindableProperty SelectedItemBackgroundColorProperty =
        BindableProperty.Create(nameof(SelectedItemBackgroundColor), typeof(Color), typeof(ListViewKeyboardBehavior), null);

    ListView? _listView;

    public bool IsKeyboardMode
    {
        get => (bool)GetValue(IsKeyboardModeProperty);
        set => SetValue(IsKeyboardModeProperty, value);
    }

    public Color SelectedItemBackgroundColor
    {
        get => (Color)GetValue(SelectedItemBackgroundColorProperty);
        set => SetValue(SelectedItemBackgroundColorProperty, value);
    }

    public int CurrentIndex { get; private set; }

    protected override void OnAttachedTo(ListView listView)
    {
        base.OnAttachedTo(listView);
        _listView = listView;
        listView.HandlerChanged += OnListViewHandlerChanged;
    }

    protected override void OnDetachingFrom(ListView listView)
    {
        listView.HandlerChanged -= OnListViewHandlerChanged;
        _listView = null;
        base.OnDetachingFrom(listView);
    }

    void OnListViewHandlerChanged(object? sender, EventArgs e)
    {
#if ANDROID
        if (_listView?.Handler != null)
            MyExams.Platforms.Android.AndroidKeyboardHelper.EnableListViewKeyboardNavigation(_listView);
#endif
    }

    public void NavigateUp() => Move(-1);

    public void NavigateDown() => Move(1);

    public void SelectCurrentItem()
    {
        var items = Items();
        if (_listView != null && items.Count > 0)
            _listView.SelectedItem = items[Math.Min(CurrentIndex, items.Count - 1)];
    }

    void Move(int direction)
    {
        var count = Items().Count;
        if (count > 0)
            CurrentIndex = Math.Clamp(CurrentIndex + direction, 0, count - 1);
    }

    List<object> Items() => _listView?.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
}
