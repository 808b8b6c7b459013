// Stand-in for the Android device and OS: starts the application and its activities, keeps the app's data
// folder and preferences in a folder of its own, attaches or detaches a hardware keyboard (recreating each
// activity that does not handle that change itself), sends key presses to the focused view, and answers
// dialogs as the run's user says. What the device is asked to show is printed and kept in Shown.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using View = Android.Views.View;

namespace Android.StandIn
{
    public static class Phone
    {
        static readonly object s_lock = new();
        static readonly Queue<object?> s_answers = new();
        static readonly List<Activity> s_activities = new();

        /// <summary>The device's own folder: ANDROID_STANDIN_HOME, else a folder in the user's local data.</summary>
        public static string Folder { get; private set; } = Environment.GetEnvironmentVariable("ANDROID_STANDIN_HOME") is { Length: > 0 } home
            ? home
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "android-standin");

        /// <summary>Every line that the device was asked to show, in order.</summary>
        public static List<string> Shown { get; } = new();

        /// <summary>What the run's user was asked to open: links, e-mails and shares.</summary>
        public static List<object> Opened { get; } = new();

        /// <summary>Exceptions that reached the top of the UI thread unhandled.</summary>
        public static List<Exception> Crashes { get; } = new();

        /// <summary>Whether the device has a browser app; without one, opening a link in the browser fails.</summary>
        public static bool HasBrowser { get; set; } = true;

        /// <summary>The theme that the device's system settings ask for.</summary>
        public static AppTheme SystemTheme { get; set; } = AppTheme.Light;

        public static Activity? CurrentActivity { get; private set; }

        public static bool IsKeyboardAttached => Resources.System.Configuration.Keyboard != KeyboardType.Nokeys;

        /// <summary>Points the device at another folder, as a fresh device (tests use an empty one).</summary>
        public static void UseFolder(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        public static void Show(string kind, string text)
        {
            var line = $"[{kind}] {text}";
            lock (s_lock)
                Shown.Add(line);
            Console.WriteLine(line);
        }

        internal static void Open(string kind, string text, object request)
        {
            lock (s_lock)
                Opened.Add(request);
            Show(kind, text);
        }

        /// <summary>Queues the user's answers to the next dialogs: a button's text, a prompt's text, the ticks of a multi-choice dialog, or null to cancel.</summary>
        public static void Answer(params object?[] answers)
        {
            lock (s_lock)
            {
                foreach (var answer in answers)
                    s_answers.Enqueue(answer);
            }
        }

        internal static object? NextAnswer()
        {
            lock (s_lock)
                return s_answers.Count > 0 ? s_answers.Dequeue() : null;
        }

        public static void AttachKeyboard() => ChangeConfiguration(ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden, configuration =>
        {
            configuration.Keyboard = KeyboardType.Qwerty;
            configuration.HardKeyboardHidden = HardKeyboardHidden.No;
        });

        public static void DetachKeyboard() => ChangeConfiguration(ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden, configuration =>
        {
            configuration.Keyboard = KeyboardType.Nokeys;
            configuration.HardKeyboardHidden = HardKeyboardHidden.Yes;
        });

        /// <summary>
        /// Changes the device's configuration as Android does: each running activity that does not declare that it
        /// handles these changes keeps the configuration it had, and is recreated.
        /// </summary>
        static void ChangeConfiguration(ConfigChanges changes, Action<Configuration> change)
        {
            List<Activity> recreated;
            lock (s_lock)
                recreated = s_activities.Where(a => (changes & ~(a.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges ?? 0)) != 0).ToList();
            foreach (var activity in recreated)
                activity.KeepConfiguration();
            change(Resources.System.Configuration);
            foreach (var activity in recreated)
                Recreate(activity);
        }

        /// <summary>
        /// Presses a key, as a key-down and then a key-up: the focused view gets each first, then each of its
        /// ancestors until one handles it. True when the key-down was handled.
        /// </summary>
        public static bool PressKey(Keycode key, bool ctrl = false, bool shift = false)
        {
            var handled = SendKey(new KeyEvent(KeyEventActions.Down, key, ctrl, shift));
            SendKey(new KeyEvent(KeyEventActions.Up, key, ctrl, shift));
            return handled;
        }

        static bool SendKey(KeyEvent e)
        {
            return Looper.Main.Run(() =>
            {
                var activity = CurrentActivity;
                if (activity == null)
                    return false;
                try
                {
                    for (View? view = activity.CurrentFocus ?? activity.Window.DecorView; view != null; view = view.Parent as View)
                    {
                        if (view.DispatchKeyEvent(e))
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    // A key listener that throws is an uncaught exception on the UI thread
                    OnUncaughtException(ex);
                }
                return false;
            });
        }

        public static T OnUi<T>(Func<T> function) => Looper.Main.Run(function);

        public static void OnUi(Action action) => Looper.Main.Run(() =>
        {
            action();
            return true;
        });

        /// <summary>Lets the UI thread finish what it was given, its delays included.</summary>
        public static void Settle(int quietMilliseconds = 900) => Looper.Main.WaitUntilIdle(quietMilliseconds, 20000);

        /// <summary>Starts the activity that the intent names, creating the application first if it is not running.</summary>
        public static Activity StartActivity(Intent intent)
        {
            var activity = Looper.Main.Run(() =>
            {
                var type = FindActivityType(intent) ?? throw new ActivityNotFoundException(intent.Component?.ClassName ?? intent.Action);
                EnsureApplication(type.Assembly);
                var created = (Activity)Activator.CreateInstance(type)!;
                created.Intent = intent;
                lock (s_lock)
                    s_activities.Add(created);
                CurrentActivity = created;
                created.PerformCreate(null);
                return created;
            });
            Settle();
            return activity;
        }

        /// <summary>Ends the app's process: its activities are destroyed, its timers stop and focus is cleared.</summary>
        public static void StopApp()
        {
            Looper.Main.Run(() =>
            {
                List<Activity> activities;
                lock (s_lock)
                {
                    activities = s_activities.ToList();
                    s_activities.Clear();
                }
                foreach (var activity in activities)
                    activity.PerformDestroy();
                CurrentActivity = null;
                LooperTimer.StopAll();
                View.FocusedView?.ClearFocus();
                Android.App.Application.Stop();
                return true;
            });
        }

        internal static void OnFinished(Activity activity)
        {
            lock (s_lock)
                s_activities.Remove(activity);
            if (CurrentActivity == activity)
                CurrentActivity = s_activities.LastOrDefault();
        }

        internal static void Recreate(Activity activity)
        {
            Looper.Main.Post(() =>
            {
                var fresh = (Activity)Activator.CreateInstance(activity.GetType())!;
                fresh.Intent = activity.Intent;
                activity.PerformDestroy();
                lock (s_lock)
                    s_activities[s_activities.IndexOf(activity)] = fresh;
                if (CurrentActivity == activity)
                    CurrentActivity = fresh;
                fresh.PerformCreate(null);
            });
        }

        internal static void OnUncaughtException(Exception exception)
        {
            var handled = false;
            try
            {
                handled = AndroidEnvironment.RaiseThrowable(exception);
            }
            catch (Exception)
            {
            }
            if (!handled)
            {
                lock (s_lock)
                    Crashes.Add(exception);
                Console.Error.WriteLine($"[crash] {exception}");
            }
        }

        static void EnsureApplication(Assembly assembly)
        {
            if (Android.App.Application.Current != null)
                return;
            var type = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? throw new InvalidOperationException("The app names no [Application] class.");
            var application = (Android.App.Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
            application.OnCreate();
        }

        static Type? FindActivityType(Intent intent)
        {
            var name = intent.Component?.ClassName;
            if (name == null)
                return null;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException)
                    {
                        return Array.Empty<Type>();
                    }
                })
                .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                    && (t.FullName == name || t.GetCustomAttribute<ActivityAttribute>()?.Name == name));
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string? name) : base($"No activity found for {name}")
        {
        }
    }
}
