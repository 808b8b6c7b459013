/*
 * Tracks whether a physical keyboard is present and whether the app is in keyboard mode, and
 * raises an event whenever either flag changes. Presence is read from the Android Configuration
 * once at construction and then every 3 seconds on the MAUI application dispatcher. Keyboard mode
 * is set by callers, or switched on by a focus notification while a keyboard is present.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using MyExams.Services;

namespace MyExams.Platforms.Android
{
    public class KeyboardDetectionService : IKeyboardDetectionService
    {
        private bool _isKeyboardConnected = false;
        private bool _isKeyboardMode = false;

        // Read at each check, so a recreated Activity is followed and a destroyed one is not
        // kept; falls back to the application context when no Activity exists.
        private static Context CurrentContext => Platform.CurrentActivity ?? global::Android.App.Application.Context;

        public KeyboardDetectionService()
        {
            // This first check runs before anyone can subscribe, so its change event reaches no
            // handler; callers read IsKeyboardConnected for the initial state.
            CheckKeyboardStatus();
            RegisterForConfigurationChanges();
        }

        public bool IsKeyboardConnected => _isKeyboardConnected;
        public bool IsKeyboardMode => _isKeyboardMode;

        public event EventHandler<bool> KeyboardConnectedChanged;
        public event EventHandler<bool> KeyboardModeChanged;

        public void SetKeyboardMode(bool isKeyboardMode)
        {
            if (_isKeyboardMode != isKeyboardMode)
            {
                _isKeyboardMode = isKeyboardMode;
                KeyboardModeChanged?.Invoke(this, _isKeyboardMode);
            }
        }

        public void NotifyKeyboardFocusChanged(bool hasFocus)
        {
            // If keyboard is connected and user focuses on an entry, enable keyboard mode
            if (_isKeyboardConnected && hasFocus && !_isKeyboardMode)
            {
                // Focus only ever turns keyboard mode on; turning it off is left to
                // SetKeyboardMode.
                SetKeyboardMode(true);
            }
        }

        private void CheckKeyboardStatus()
        {
            bool hasPhysicalKeyboard = false;

            try
            {
                var configuration = CurrentContext?.Resources?.Configuration;
                if (configuration != null)
                {
                    // Counts as a keyboard when a hardware keyboard is exposed or the device
                    // reports any keyboard type other than none.
                    hasPhysicalKeyboard = configuration.HardKeyboardHidden == HardKeyboardHidden.No ||
                                        configuration.Keyboard != KeyboardType.Nokeys;
                }
            }
            catch (System.Exception)
            {
                // Ignore configuration access errors
            }

            if (_isKeyboardConnected != hasPhysicalKeyboard)
            {
                _isKeyboardConnected = hasPhysicalKeyboard;
                KeyboardConnectedChanged?.Invoke(this, _isKeyboardConnected);
            }
        }

        private void RegisterForConfigurationChanges()
        {
            try
            {
                // Periodically check for keyboard changes using dispatcher
                var application = Microsoft.Maui.Controls.Application.Current;
                // Without a current Application no timer is started, and presence stays at the
                // constructor's reading.
                if (application == null) return;
                
                application.Dispatcher.StartTimer(TimeSpan.FromSeconds(3), () =>
                {
                    CheckKeyboardStatus();
                    // Returning true keeps the timer repeating; nothing here stops it.
                    return true;
                });
            }
            catch (System.Exception)
            {
                // Ignore errors
            }
        }
    }
}
