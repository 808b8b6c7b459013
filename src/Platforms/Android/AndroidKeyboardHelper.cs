/*
 * Gives MAUI views keyboard handling on Android by reaching their native Android view through the
 * handler and attaching focus settings and a key listener. Because a handler may not exist yet,
 * each public entry posts to the main thread and, if the native view is missing, retries once
 * after a short delay, then silently gives up. The key listener turns Tab and Shift+Tab into a
 * wrapping walk over every visible focusable view in the window, and Enter, D-pad centre or Space
 * into a click on a Button. Other keys fall through to Android's default handling, and all
 * failures are swallowed.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace MyExams.Platforms.Android
{
    public static class AndroidKeyboardHelper
    {
        /// <summary>
        /// Bir Android View'ın klavye navigasyonunu etkinleştirir
        /// </summary>
        public static void EnableKeyboardNavigation(Microsoft.Maui.Controls.View view)
        {
            try
            {
                // Posted to the main thread because native views must be touched there; the
                // surrounding try only covers the posting, not the posted work.
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    var nativeView = view.Handler?.PlatformView as global::Android.Views.View;
                    if (nativeView != null)
                    {
                        ConfigureAndroidViewForKeyboard(nativeView, view);
                    }
                    else
                    {
                        // A null handler means the native view is not created yet; there is one
                        // retry 150 ms later, and if the view is still missing nothing is
                        // configured.
                        System.Threading.Tasks.Task.Delay(150).ContinueWith(_ =>
                        {
                            // ContinueWith runs on a thread-pool thread, so the retry posts back
                            // to the main thread.
                            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                            {
                                var delayedView = view.Handler?.PlatformView as global::Android.Views.View;
                                if (delayedView != null)
                                {
                                    ConfigureAndroidViewForKeyboard(delayedView, view);
                                }
                            });
                        });
                    }
                });
            }
            catch (System.Exception)
            {
                // Ignore
            }
        }

        private static void ConfigureAndroidViewForKeyboard(global::Android.Views.View androidView, Microsoft.Maui.Controls.View mauiView)
        {
            try
            {
                androidView.Focusable = true;
                androidView.FocusableInTouchMode = true;
                androidView.ImportantForAccessibility = ImportantForAccessibility.Yes;

                androidView.FocusChange += (sender, e) => { };

                // Each call subscribes a new handler, and nothing here removes one.
                androidView.KeyPress += (sender, e) =>
                {
                    // Only the key-down acts, so a press moves focus or clicks once; its key-up
                    // passes on.
                    if (e.Event?.Action != KeyEventActions.Down)
                    {
                        // Handled = false lets Android's own dispatch process the event.
                        e.Handled = false;
                        return;
                    }

                    switch (e.KeyCode)
                    {
                        case Keycode.Tab:
                            HandleTabNavigation(androidView, e);
                            break;
                        // Arrow keys are left to Android's built-in focus search.
                        case Keycode.DpadUp:
                        case Keycode.DpadDown:
                        case Keycode.DpadLeft:
                        case Keycode.DpadRight:
                            e.Handled = false;
                            break;
                        case Keycode.Enter:
                        case Keycode.DpadCenter:
                        case Keycode.Space:
                            // Only a MAUI Button reacts; for a ListView configured through
                            // EnableListViewKeyboardNavigation this branch passes the key on.
                            if (mauiView is Microsoft.Maui.Controls.Button button)
                            {
                                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    button.SendClicked();
                                });
                                // Set at once, before the posted click runs, so Android does not
                                // also act on the key.
                                e.Handled = true;
                            }
                            else
                            {
                                e.Handled = false;
                            }
                            break;
                        default:
                            e.Handled = false;
                            break;
                    }
                };
            }
            catch (System.Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Rebuilds the focus order on every Tab from the window's view tree and moves by one with
        /// wraparound. With three focusable views and the current at index 2, Tab gives 2 &lt; 2
        /// false, so 0. Shift+Tab at index 0 gives 3 - 1 = 2. If the current view is not in the
        /// list, for example because it is not visible, the key passes on.
        /// </summary>
        private static void HandleTabNavigation(global::Android.Views.View currentView, global::Android.Views.View.KeyEventArgs e)
        {
            try
            {
                var rootView = currentView.RootView;
                if (rootView != null)
                {
                    var allFocusableViews = new System.Collections.Generic.List<global::Android.Views.View>();
                    CollectFocusableViews(rootView, allFocusableViews);

                    var currentIndex = allFocusableViews.IndexOf(currentView);
                    if (currentIndex >= 0)
                    {
                        var nextIndex = e.Event?.IsShiftPressed == true 
                            ? (currentIndex > 0 ? currentIndex - 1 : allFocusableViews.Count - 1)
                            : (currentIndex < allFocusableViews.Count - 1 ? currentIndex + 1 : 0);

                        allFocusableViews[nextIndex].RequestFocus();
                        e.Handled = true;
                        return;
                    }
                }
                e.Handled = false;
            }
            catch (System.Exception)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Depth-first, parent before children in child-index order. Only each view's own
        /// Visibility is checked, so a non-visible group's children are still visited.
        /// </summary>
        private static void CollectFocusableViews(global::Android.Views.View view, System.Collections.Generic.List<global::Android.Views.View> focusableViews)
        {
            if (view.Focusable && view.Visibility == ViewStates.Visible)
            {
                focusableViews.Add(view);
            }

            if (view is ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; i++)
                {
                    var child = viewGroup.GetChildAt(i);
                    if (child != null)
                    {
                        CollectFocusableViews(child, focusableViews);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the generic key handling to the ListView, then separately makes its RecyclerView
        /// focusable and removes its item animator. The RecyclerView step has its own single retry
        /// 200 ms later.
        /// </summary>
        public static void EnableListViewKeyboardNavigation(Microsoft.Maui.Controls.ListView listView)
        {
            try
            {
                EnableKeyboardNavigation(listView);
                
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (listView.Handler?.PlatformView is RecyclerView recyclerView)
                    {
                        recyclerView.Focusable = true;
                        recyclerView.FocusableInTouchMode = true;
                        recyclerView.SetItemAnimator(null);
                    }
                    else
                    {
                        System.Threading.Tasks.Task.Delay(200).ContinueWith(_ =>
                        {
                            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                            {
                                if (listView.Handler?.PlatformView is RecyclerView delayedRecyclerView)
                                {
                                    delayedRecyclerView.Focusable = true;
                                    delayedRecyclerView.FocusableInTouchMode = true;
                                    delayedRecyclerView.SetItemAnimator(null);
                                }
                            });
                        });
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
