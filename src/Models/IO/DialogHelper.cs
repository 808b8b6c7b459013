#if ANDROID
using Android.App;
using MyExams.ViewModels;

namespace MyExams.Models.IO
{
    public static class DialogHelper
    {
        /// <summary>
        /// Shows Android's multi-choice dialog with one tick per option; returns the ticks when the user
        /// presses OK, and an empty list when the dialog is cancelled.
        /// </summary>
        public static List<bool> ShowFilterDialog(string title, List<TimetableLabelOption> options, List<bool> current)
        {
            var ticks = current.ToArray();
            var result = new List<bool>();
            new AlertDialog.Builder(Platform.CurrentActivity!)
                .SetTitle(title)
                .SetMultiChoiceItems(options.Select(o => o.Name ?? "").ToArray(), ticks, (s, e) => ticks[e.Which] = e.IsChecked)
                .SetPositiveButton("OK", (s, e) => result = ticks.ToList())
                .SetNegativeButton("Cancel", (s, e) => result = new List<bool>())
                .Show();
            return result;
        }
    }
}
#endif
