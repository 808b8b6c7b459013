// Stand-in for Android.Content (Mono.Android): contexts, intents, the device configuration and dialog callbacks.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Android.Content.Res.Resources? Resources => Android.Content.Res.Resources.System;
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, string?> _extras = new();

        public Intent()
        {
        }

        public Intent(string? action) => Action = action;

        /// <summary>
        /// Here the package is the namespace of the context's type and the class is the type's .NET
        /// full name; Android uses the context's package name and the type's Java class name.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = new ComponentName(packageContext.GetType().Namespace ?? "", type.FullName!);

        public string? Action { get; set; }

        public ComponentName? Component { get; set; }

        public Intent SetAction(string? action)
        {
            Action = action;
            return this;
        }

        public Intent SetClassName(string packageName, string className)
        {
            Component = new ComponentName(packageName, className);
            return this;
        }

        public Intent PutExtra(string name, string? value)
        {
            _extras[name] = value;
            return this;
        }

        public string? GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : DialogClickEventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked) : base(which) => IsChecked = isChecked;

        public bool IsChecked { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000
    }
}

namespace Android.Content.Res
{
    public enum HardKeyboardHidden
    {
        Undefined = 0,
        No = 1,
        Yes = 2
    }

    public enum KeyboardType
    {
        Undefined = 0,
        Nokeys = 1,
        Qwerty = 2,
        Twelvekey = 3
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// Starts as a device with no hardware keyboard; on Android these values come from the
        /// device.
        /// </summary>
        public HardKeyboardHidden HardKeyboardHidden { get; set; } = HardKeyboardHidden.Yes;

        public KeyboardType Keyboard { get; set; } = KeyboardType.Nokeys;

        /// <summary>The user's text size setting: the factor by which scaled text is drawn larger.</summary>
        public float FontScale { get; set; } = 1f;
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>The device's one configuration, which the stand-in changes when a keyboard is attached or detached.</summary>
        public static Resources System { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>Resources that keep the configuration as it is now, as a destroyed activity's do.</summary>
        internal Resources Copy() => new Resources
        {
            Configuration = { HardKeyboardHidden = Configuration.HardKeyboardHidden, Keyboard = Configuration.Keyboard, FontScale = Configuration.FontScale }
        };
    }
}
