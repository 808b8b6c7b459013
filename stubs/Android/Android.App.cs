// Stand-in for Android.App (Mono.Android): the application and activity lifecycle as the stand-in host
// drives it, activity results, and the AlertDialog that the run's user answers.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string? Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Name { get; set; }
        public string? Label { get; set; }
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public Application()
        {
            Current = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        internal static Application? Current { get; private set; }

        internal static void Stop() => Current = null;

        /// <summary>The application's context; a plain context before the application exists.</summary>
        public static Context Context => Current ?? s_systemContext;

        static readonly Context s_systemContext = new Context();

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        Android.Views.Window? _window;
        Android.Content.Res.Resources? _keptResources;

        /// <summary>The device's resources; once the activity is destroyed, or recreated for a configuration change, they keep the configuration it had.</summary>
        public override Android.Content.Res.Resources? Resources => _keptResources ?? base.Resources;

        internal void KeepConfiguration() => _keptResources ??= Android.Content.Res.Resources.System.Copy();

        public virtual Intent? Intent { get; set; }

        public Android.Views.Window Window => _window ??= new Android.Views.Window(this);

        /// <summary>The focused view of this activity's window, if any.</summary>
        public Android.Views.View? CurrentFocus
        {
            get
            {
                var focused = Android.Views.View.FocusedView;
                return focused != null && focused.RootView == Window.DecorView ? focused : null;
            }
        }

        public bool IsFinishing { get; private set; }

        public Result ResultCode { get; private set; } = Result.Canceled;

        public Intent? ResultData { get; private set; }

        internal void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformNewIntent(Intent? intent) => OnNewIntent(intent);

        internal void PerformDestroy()
        {
            KeepConfiguration();
            OnDestroy();
        }

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent? intent)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent? data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            Phone.OnFinished(this);
        }

        /// <summary>
        /// This stub always hands the action to Looper.Main.Post, even when called on the main
        /// thread; Android runs it at once in that case.
        /// </summary>
        public void RunOnUiThread(Action action) => Looper.Main.Post(action);

        /// <summary>Destroys this activity and starts a new one of the same kind with the same intent.</summary>
        public virtual void Recreate() => Phone.Recreate(this);
    }

    public class AlertDialog : Java.Lang.Object
    {
        readonly Builder _builder;

        AlertDialog(Builder builder) => _builder = builder;

        /// <summary>Shows the dialog; the run's user answers it at once, as Phone.Answer queued.</summary>
        public void Show()
        {
            var b = _builder;
            var ticks = b.CheckedItems ?? new bool[b.Items.Length];
            Phone.Show("dialog", $"{b.Title}: {string.Join(", ", b.Items.Select((item, i) => (ticks[i] ? "[x] " : "[ ] ") + item))}");
            // Unlike Android, where Show returns at once and the button handlers run later when
            // the user taps, here the queued answer is taken at once. Any multi-choice, positive
            // or negative handler runs before Show returns. An answer that is not a bool array
            // counts as the negative button.
            if (Phone.NextAnswer() is bool[] answer)
            {
                for (int i = 0; i < b.Items.Length && i < answer.Length; i++)
                {
                    if (ticks[i] != answer[i])
                    {
                        ticks[i] = answer[i];
                        b.MultiChoiceHandler?.Invoke(this, new DialogMultiChoiceClickEventArgs(i, answer[i]));
                    }
                }
                b.PositiveHandler?.Invoke(this, new DialogClickEventArgs(-1));
            }
            else
            {
                b.NegativeHandler?.Invoke(this, new DialogClickEventArgs(-2));
            }
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            internal string? Title { get; private set; }
            internal string[] Items { get; private set; } = Array.Empty<string>();
            internal bool[]? CheckedItems { get; private set; }
            internal EventHandler<DialogMultiChoiceClickEventArgs>? MultiChoiceHandler { get; private set; }
            internal EventHandler<DialogClickEventArgs>? PositiveHandler { get; private set; }
            internal EventHandler<DialogClickEventArgs>? NegativeHandler { get; private set; }

            public Builder SetTitle(string? title)
            {
                Title = title;
                return this;
            }

            public Builder SetMultiChoiceItems(string[] items, bool[]? checkedItems, EventHandler<DialogMultiChoiceClickEventArgs>? handler)
            {
                Items = items;
                CheckedItems = checkedItems;
                MultiChoiceHandler = handler;
                return this;
            }

            /// <summary>
            /// This stub ignores the button text; Android shows it on the button.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs>? handler)
            {
                PositiveHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs>? handler)
            {
                NegativeHandler = handler;
                return this;
            }

            public AlertDialog Create() => new AlertDialog(this);

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
