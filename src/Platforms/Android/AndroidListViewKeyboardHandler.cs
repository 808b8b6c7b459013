/*
 * Lets Up, Down and Enter drive a MAUI ListView on Android by hooking a key listener onto the
 * RecyclerView behind it. Up and Down move ListView.SelectedItem by one row within the adapter's
 * range and scroll to it. Enter reselects the current row and, by reflection, calls an
 * OnItemSelected method on the page that directly holds the list. The current row is the selected
 * item's index in ItemsSource, or else the first fully visible row. Selection changes are posted
 * to the main thread, and every exception is swallowed.
 */
using System.Linq;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.Controls;

namespace MyExams.Platforms.Android
{
    public static class AndroidListViewKeyboardHandler
    {
        /// <summary>
        /// ListView için klavye navigasyonunu etkinleştirir
        /// </summary>
        public static void ConfigureListViewKeyboard(ListView listView)
        {
            try
            {
                // When the handler is ready, the RecyclerView is configured on the calling thread.
                // Otherwise one attempt runs 200 ms later on the main thread, and nothing happens
                // if the RecyclerView is still missing.
                if (listView?.Handler?.PlatformView is RecyclerView recyclerView)
                {
                    ConfigureRecyclerView(recyclerView, listView);
                }
                else
                {
                    // Handler henüz hazır değilse, bekle
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The await resumes on the main thread, so the later RecyclerView access
                        // stays there.
                        await System.Threading.Tasks.Task.Delay(200);
                        if (listView?.Handler?.PlatformView is RecyclerView rv)
                        {
                            ConfigureRecyclerView(rv, listView);
                        }
                    });
                }
            }
            catch (System.Exception)
            {
                // Ignore
            }
        }

        private static void ConfigureRecyclerView(RecyclerView recyclerView, ListView listView)
        {
            try
            {
                recyclerView.Focusable = true;
                recyclerView.FocusableInTouchMode = true;
                recyclerView.ImportantForAccessibility = ImportantForAccessibility.Yes;
                
                // RecyclerView'ın kendi focus mekanizması yerine ListView'ın SelectedItem'ını kullan
                recyclerView.SetItemAnimator(null);
                // Tells RecyclerView that adapter content changes do not change its own size.
                recyclerView.HasFixedSize = true;
                
                // The lambda captures listView, so key handling reads its current ItemsSource and
                // SelectedItem; each call adds another subscription.
                recyclerView.KeyPress += (sender, e) =>
                {
                    OnRecyclerViewKeyPress(sender, e, listView);
                };
                
                // With AfterDescendants the RecyclerView itself takes focus only when no row view
                // wants it.
                recyclerView.DescendantFocusability = DescendantFocusability.AfterDescendants;
            }
            catch (System.Exception)
            {
                // Ignore
            }
        }

        private static void OnRecyclerViewKeyPress(object sender, global::Android.Views.View.KeyEventArgs e, ListView listView)
        {
            try
            {
                // A sender other than RecyclerView leaves Handled untouched.
                var recyclerView = sender as RecyclerView;
                if (recyclerView != null)
                {
                    // Only the key-down acts, so a press moves or selects once; its key-up passes on.
                    if (e.Event?.Action != KeyEventActions.Down)
                    {
                        e.Handled = false;
                        return;
                    }

                    // Arrow keys (Up/Down)
                    switch (e.KeyCode)
                    {
                        case Keycode.DpadUp:
                            NavigateListView(recyclerView, listView, -1);
                            // Marked handled even at the first or last row, so Android's focus
                            // search does not also move focus out of the list.
                            e.Handled = true;
                            break;
                            
                        case Keycode.DpadDown:
                            NavigateListView(recyclerView, listView, 1);
                            e.Handled = true;
                            break;
                            
                        case Keycode.Enter:
                        case Keycode.DpadCenter:
                            SelectCurrentItem(recyclerView, listView);
                            e.Handled = true;
                            break;

                        // Tab is left to Android so focus can leave the list.
                        case Keycode.Tab:
                            e.Handled = false;
                            break;
                            
                        case Keycode.DpadLeft:
                        case Keycode.DpadRight:
                            // Left/Right arrow keys için default behavior
                            e.Handled = false;
                            break;
                            
                        default:
                            e.Handled = false;
                            break;
                    }
                }
            }
            catch (System.Exception)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Moves from the selected row, or with none selected from the first fully visible row, so
        /// repeated presses do not depend on the scroll position.
        /// </summary>
        private static void NavigateListView(RecyclerView recyclerView, ListView listView, int direction)
        {
            try
            {
                // Only a LinearLayoutManager supports the visible-row lookup and scrolling used
                // here. Any other layout makes Up and Down do nothing, though they are still
                // marked handled.
                var layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
                if (layoutManager == null) return;

                var currentPosition = CurrentPosition(layoutManager, listView);
                if (currentPosition == -1)
                {
                    // With no selection and no fully visible row, movement starts from row 0, so
                    // Down selects row 1 and Up stays at 0.
                    currentPosition = 0;
                }

                // Yeni pozisyon hesapla
                var newPosition = System.Math.Max(0, System.Math.Min(currentPosition + direction, 
                    recyclerView.GetAdapter()?.ItemCount - 1 ?? 0));

                // RecyclerView'ı scroll et
                if (newPosition != currentPosition)
                {
                    // The clamp above keeps newPosition in 0..ItemCount-1, and a missing adapter
                    // counts as 0 items. With 10 rows, Down from row 4 gives min(5, 9) = 5. Down
                    // from row 9 gives min(10, 9) = 9, equal to the current row, so nothing
                    // scrolls or changes. With an empty adapter the bound is -1 and Max lifts the
                    // result to 0.
                    layoutManager.ScrollToPosition(newPosition);
                    
                    // ListView'ın SelectedItem'ını güncelle
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // ItemsSource is copied to a list at each step. Its count is checked
                        // separately because it is read apart from the adapter's ItemCount used
                        // for the clamp.
                        var items = listView.ItemsSource?.Cast<object>().ToList();
                        if (items != null && newPosition < items.Count)
                        {
                            listView.SelectedItem = items[newPosition];
                        }
                    });
                }
            }
            catch (System.Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// The selected row, or with none selected the first fully visible row; -1 when neither
        /// exists.
        /// </summary>
        private static int CurrentPosition(LinearLayoutManager layoutManager, ListView listView)
        {
            // IndexOf uses Equals, so when items compare equal the first match wins; a null
            // ItemsSource yields -1.
            var selectedPosition = listView.ItemsSource?.Cast<object>().ToList().IndexOf(listView.SelectedItem) ?? -1;
            // FindFirstCompletelyVisibleItemPosition returns -1 when no row is fully visible.
            return selectedPosition >= 0 ? selectedPosition : layoutManager.FindFirstCompletelyVisibleItemPosition();
        }

        private static void SelectCurrentItem(RecyclerView recyclerView, ListView listView)
        {
            try
            {
                var layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
                if (layoutManager == null) return;

                // Enter selects the selected row, or with none selected the first fully visible
                // row; it does nothing when neither exists.
                var currentPosition = CurrentPosition(layoutManager, listView);
                if (currentPosition == -1) return;

                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    // currentPosition was computed before posting, so if ItemsSource shrank in the
                    // meantime, the bounds check skips the selection.
                    var items = listView.ItemsSource?.Cast<object>().ToList();
                    if (items != null && currentPosition < items.Count)
                    {
                        var item = items[currentPosition];
                        // The page method below is called whether or not this assignment changed
                        // the selection.
                        listView.SelectedItem = item;
                        
                        // ListView_ItemSelected event'ini manuel olarak tetikle
                        var parentPage = listView.Parent as Page;
                        // Both lookups find a public or non-public instance method; the invoke
                        // needs one taking (sender, args).
                        if (parentPage != null && parentPage.GetType().GetMethod("OnItemSelected",
                                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
                        {
                            // Only a Page that is the ListView's direct Parent is searched; a list
                            // nested inside a layout never reaches this call.
                            var onItemSelectedMethod = parentPage.GetType().GetMethod("OnItemSelected", 
                                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                            
                            var args = new SelectedItemChangedEventArgs(item, currentPosition);
                            // The arguments are the ListView and a SelectedItemChangedEventArgs
                            // carrying the item and its index, matching the usual ItemSelected
                            // handler shape.
                            onItemSelectedMethod?.Invoke(parentPage, new object[] { listView, args });
                        }
                    }
                });
            }
            catch (System.Exception)
            {
                // Ignore
            }
        }
    }
}
