using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using System;

namespace MyExams.Platforms.Android
{
    /// <summary>
    /// Routes Android-side unhandled exceptions to the app crash logger.
    /// </summary>
    public static class AndroidCrashHandler
    {
        /// <summary>
        /// Calling this twice subscribes the handler twice and logs each crash twice.
        /// </summary>
        public static void Initialize()
        {
            // Android'de UnhandledExceptionRaiser handler'ı
            AndroidEnvironment.UnhandledExceptionRaiser += OnAndroidUnhandledException;
        }

        private static void OnAndroidUnhandledException(object? sender, RaiseThrowableEventArgs e)
        {
            try
            {
                // Android native thread'den gelen exception'lar için özel loglama
                Services.CrashLogger.LogMessage($"Android Native Exception: {e.Exception}", "AndroidCrash");
                // Logged both as a message and as an error so the text survives if the error path
                // fails.
                Services.CrashLogger.LogError(e.Exception, "AndroidNativeException");
                
                // Don't mark as handled; let the app crash normally after logging
            }
            catch (System.Exception)
            {
                // Last resort - don't let crash handler crash
            }
        }
    }
}
