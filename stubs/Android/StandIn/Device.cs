// Stand-in for the device services that MAUI Essentials implements on Android: preferences kept in a file
// in the device's folder, app and device information, e-mail, links, browser, share and the file system.
// Each is installed through Essentials' own internal SetDefault/SetCurrent.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace Android.StandIn
{
    static class Device
    {
        /// <summary>Installs the dispatcher and the device services for the app whose assembly is given.</summary>
        public static void Install(Assembly app)
        {
            DispatcherProvider.SetCurrent(LooperDispatcher.Instance);
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { (Func<bool>)(() => Looper.Main.IsCurrent), (Action<Action>)Looper.Main.Post });
            Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(Phone.Folder, "shared_prefs.json")));
            Set(typeof(AppInfo), "SetCurrent", new StandInAppInfo(app));
            Set(typeof(DeviceInfo), "SetCurrent", new StandInDeviceInfo());
            Set(typeof(FileSystem), "SetCurrent", new StandInFileSystem(app));
            var apps = new StandInApps();
            Set(typeof(Email), "SetDefault", apps);
            Set(typeof(Launcher), "SetDefault", apps);
            Set(typeof(Browser), "SetDefault", apps);
            Set(typeof(Share), "SetDefault", apps);
        }

        static void Set(Type type, string method, object implementation) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public)!.Invoke(null, new[] { implementation });

        internal static string? Metadata(Assembly app, string key) =>
            app.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;
    }

    sealed class FilePreferences : IPreferences
    {
        readonly string _file;
        readonly object _lock = new();

        public FilePreferences(string file) => _file = file;

        public bool ContainsKey(string key, string? sharedName) => Read(sharedName).ContainsKey(key);

        public void Remove(string key, string? sharedName) => Change(sharedName, values => values.Remove(key));

        public void Clear(string? sharedName) => Change(sharedName, values => values.Clear());

        public void Set<T>(string key, T value, string? sharedName) => Change(sharedName, values =>
        {
            if (value is null)
                values.Remove(key);
            else
                values[key] = value is DateTime d ? d.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture)!;
        });

        public T Get<T>(string key, T defaultValue, string? sharedName)
        {
            if (!Read(sharedName).TryGetValue(key, out var text))
                return defaultValue;
            if (typeof(T) == typeof(DateTime))
                return (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        Dictionary<string, string> Read(string? sharedName)
        {
            lock (_lock)
                return Load().TryGetValue(sharedName ?? "", out var values) ? values : new Dictionary<string, string>();
        }

        void Change(string? sharedName, Action<Dictionary<string, string>> change)
        {
            lock (_lock)
            {
                var all = Load();
                if (!all.TryGetValue(sharedName ?? "", out var values))
                    all[sharedName ?? ""] = values = new Dictionary<string, string>();
                change(values);
                Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
                File.WriteAllText(_file, JsonSerializer.Serialize(all));
            }
        }

        Dictionary<string, Dictionary<string, string>> Load() => File.Exists(_file)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(_file)) ?? new()
            : new();
    }

    /// <summary>The app's name, id, version and build, from the app assembly's title and metadata.</summary>
    sealed class StandInAppInfo : IAppInfo
    {
        readonly Assembly _app;

        public StandInAppInfo(Assembly app) => _app = app;

        public string PackageName => Device.Metadata(_app, "ApplicationId") ?? _app.GetName().Name!;

        public string Name => _app.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? _app.GetName().Name!;

        public string VersionString => Device.Metadata(_app, "ApplicationDisplayVersion") ?? _app.GetName().Version!.ToString(3);

        public Version Version => Version.Parse(VersionString.Contains('.') ? VersionString : VersionString + ".0");

        public string BuildString => Device.Metadata(_app, "ApplicationVersion") ?? "1";

        public AppTheme RequestedTheme => Phone.SystemTheme;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        /// <summary>
        /// Fixed to left-to-right here, while MAUI's Android AppInfo reads the direction from the
        /// device configuration.
        /// </summary>
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        /// <summary>
        /// Opens no settings screen in this stub; MAUI's Android AppInfo opens the app's system
        /// settings page.
        /// </summary>
        public void ShowSettingsUI() => Phone.Show("settings", PackageName);
    }

    sealed class StandInDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Every value in this class is fixed, unlike MAUI's Android DeviceInfo, which reads the
        /// device's build information.
        /// </summary>
        public string Model => "Stand-in";

        public string Manufacturer => "Stand-in";

        public string Name => "Stand-in phone";

        public string VersionString => "14";

        public Version Version => new(14, 0);

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>The app's data folder in the device's folder, and the files packaged beside the app's assembly.</summary>
    sealed class StandInFileSystem : IFileSystem
    {
        readonly string _packageFolder;

        public StandInFileSystem(Assembly app) => _packageFolder = Path.GetDirectoryName(app.Location)!;

        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Phone.Folder, "cache")).FullName;

        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Phone.Folder, "files")).FullName;

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(_packageFolder, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(_packageFolder, filename)));
    }

    /// <summary>The device's other apps: a mail app, a browser and a share sheet, which show what they get.</summary>
    sealed class StandInApps : IEmail, ILauncher, IBrowser, IShare
    {
        /// <summary>
        /// Always true here; MAUI's Android Email reports whether any app can handle a compose
        /// intent.
        /// </summary>
        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage? message)
        {
            Phone.Open("email", $"to {string.Join(", ", message?.To ?? new List<string>())}: {message?.Subject}\n{message?.Body}", message!);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always true here, whatever the URI; MAUI's Android Launcher asks the package manager
        /// whether any app can handle it.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Phone.Open("open", uri.OriginalString, uri);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Phone.Open("open", request.File?.FullPath ?? "", request);
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            if (!Phone.HasBrowser)
                throw new ActivityNotFoundException(uri.OriginalString);
            Phone.Open("browser", uri.OriginalString, uri);
            return Task.FromResult(true);
        }

        public Task RequestAsync(ShareTextRequest request)
        {
            Phone.Open("share", $"{request.Title}\n{request.Text}", request);
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            Phone.Open("share", request.File?.FullPath ?? "", request);
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareMultipleFilesRequest request)
        {
            Phone.Open("share", string.Join(", ", request.Files?.Select(f => f.FullPath) ?? Enumerable.Empty<string>()), request);
            return Task.CompletedTask;
        }
    }
}
