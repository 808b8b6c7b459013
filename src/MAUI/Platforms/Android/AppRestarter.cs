#if ANDROID
using Android.App;
using Microsoft.Maui.ApplicationModel;

namespace MyExams.MAUI.Platforms.Android
{
    /// <summary>
    /// Best-effort screen restart for the current Android Activity; every failure is swallowed, so
    /// callers get no signal.
    /// </summary>
    public static class AppRestarter
    {
        public static void RecreateActivity()
        {
            try
            {
                var activity = Platform.CurrentActivity;
                // No Activity is current before the first one starts or after all stop; the call
                // then does nothing.
                if (activity != null)
                {
                    // Recreate the current Activity
                    activity.Recreate();
                }
            }
            catch (System.Exception)
            {
                // Ignore; restart attempt is best-effort
            }
        }
    }
}
#endif
