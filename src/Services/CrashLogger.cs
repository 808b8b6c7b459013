/*
 * Hooks process-wide exception events and reports those exceptions, plus any passed to LogError,
 * to App Center Crashes with context, platform, app version and UTC time properties. Initialize
 * must run before failures can be captured; each call subscribes the handlers again, so calling it
 * twice reports each event twice. Every public method and handler catches its own exceptions, so
 * logging does not throw back into the caller.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace MyExams.Services
{
    /// <summary>
    /// Service to capture and log application crashes with full error details
    /// </summary>
    public static class CrashLogger
    {
        /// <summary>
        /// Initializes crash logging for the application
        /// </summary>
        public static void Initialize()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        /// <summary>
        /// Logs a detailed error to App Center Diagnostics with timestamp and exception details
        /// </summary>
        public static void LogError(Exception exception, string context = "")
        {
            try
            {
                // Timestamp comes from DateTime.ToString, so its text format follows the current
                // culture rather than a fixed pattern.
                var errorProperties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Context", context },
                    { "Platform", Microsoft.Maui.Devices.DeviceInfo.Platform.ToString() },
                    { "Version", Microsoft.Maui.ApplicationModel.AppInfo.VersionString },
                    { "Timestamp", DateTime.UtcNow.ToString() }
                };

                Crashes.TrackError(exception, errorProperties);
                System.Diagnostics.Debug.WriteLine($"Error logged to App Center: {exception.Message}");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to log error to App Center: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes a custom message to the debug output
        /// </summary>
        public static void LogMessage(string message, string category = "Info")
        {
            try
            {
                System.Diagnostics.Debug.WriteLine($"[{category}] {DateTime.UtcNow}: {message}");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to log message to App Center: {ex.Message}");
            }
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed object and can hold a value that is not an Exception;
                // such values are dropped rather than logged.
                if (e.ExceptionObject is Exception ex)
                {
                    LogError(ex, "UnhandledException");
                }
            }
            catch { }
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                LogError(e.Exception, "UnobservedTaskException");
                // Marking the exception observed after logging tells the task runtime it was
                // handled, so it is not escalated further.
                e.SetObserved();
            }
            catch { }
        }
    }
}
