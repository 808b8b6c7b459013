// Stand-in for MAUI's Android layer: MauiApplication (builds the app, sets IPlatformApplication.Current,
// installs the device and the dispatcher), MauiAppCompatActivity (creates the Application's Window, gives
// it a handler and renders it), Platform.CurrentActivity, and the dialogs that Page.DisplayAlert and its
// kin reach, answered as the run's user says.
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public static new MauiApplication Current { get; private set; } = null!;

        public IServiceProvider Services { get; protected set; } = null!;

        public IApplication Application { get; protected set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            Android.StandIn.Device.Install(GetType().Assembly);
            DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, StandInFontNamedSizeService>();
            // Unlike MAUI's MauiApplication, this registers no activity lifecycle callbacks and
            // sets no application handler. It also invokes no AndroidLifecycle
            // OnApplicationCreating or OnApplicationCreate events, so handlers added for them with
            // ConfigureLifecycleEvents do not run.
            Looper.Main.Run(() =>
            {
                var mauiApp = CreateMauiApp();
                Services = mauiApp.Services;
                IPlatformApplication.Current = this;
                Application = Services.GetRequiredService<IApplication>();
                return true;
            });
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        IWindow? _window;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var context = new MauiContext(new StandInServices(IPlatformApplication.Current!.Services));
            _window = IPlatformApplication.Current.Application.CreateWindow(new ActivationState(context));
            _window.ToHandler(context);
            Window.DecorView.AddView((Android.Views.View)_window.Content!.ToPlatform(context));
            _window.Created();
            _window.Activated();
            _window.Resumed();
            Looper.Main.Post(() =>
            {
                ShellView.Layout(Window.DecorView);
                // Out of touch mode, Android gives the first focusable view focus at the first layout
                if (Phone.IsKeyboardAttached && CurrentFocus == null)
                    Window.DecorView.RequestFocus();
            });
        }

        protected override void OnDestroy()
        {
            _window?.Deactivated();
            _window?.Stopped();
            _window?.Destroying();
            base.OnDestroy();
        }
    }

    /// <summary>The app's services, with the stand-in renderer's handlers and the device's dialogs in front.</summary>
    sealed class StandInServices : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider _services;
        readonly IMauiHandlersFactory _handlers;

        public StandInServices(IServiceProvider services)
        {
            _services = services;
            _handlers = new StandInHandlersFactory(services.GetRequiredService<IMauiHandlersFactory>());
        }

        public object? GetService(Type serviceType) =>
            serviceType == typeof(IMauiHandlersFactory) ? _handlers : _services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)Dialogs.Alert,
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)Dialogs.ActionSheet,
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)Dialogs.Prompt,
            _ => (_services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} keyed {serviceKey}");
    }

    static class Dialogs
    {
        public static Task<bool> Alert(Page page, AlertArguments arguments)
        {
            Phone.Show("alert", $"{arguments.Title}: {arguments.Message} [{string.Join("/", new[] { arguments.Accept, arguments.Cancel }.Where(b => b != null))}]");
            // With no answer queued, the dialog ends at once as if cancelled, whereas MAUI's waits
            // for the user to tap: this gives false here, the Cancel text for an action sheet and
            // null for a prompt.
            var answer = Phone.NextAnswer() as string;
            return Task.FromResult(answer != null && answer == arguments.Accept);
        }

        public static Task<string> ActionSheet(Page page, ActionSheetArguments arguments)
        {
            Phone.Show("action sheet", $"{arguments.Title}: {string.Join(" | ", arguments.Buttons)} [{arguments.Cancel}]");
            var answer = Phone.NextAnswer() as string;
            return Task.FromResult(answer != null && (arguments.Buttons.Contains(answer) || answer == arguments.Destruction) ? answer : arguments.Cancel);
        }

        public static Task<string> Prompt(Page page, PromptArguments arguments)
        {
            Phone.Show("prompt", $"{arguments.Title}: {arguments.Message}");
            return Task.FromResult((Phone.NextAnswer() as string)!);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformStandInExtensions
    {
        extension(Platform)
        {
            /// <summary>The activity in the foreground of the stand-in device.</summary>
            public static Android.App.Activity? CurrentActivity => Phone.CurrentActivity;
        }
    }
}
