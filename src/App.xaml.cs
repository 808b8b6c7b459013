namespace MyExams;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        // The saved theme applies from the start: "light", "dark", or "auto" to follow the device.
        UserAppTheme = Preferences.Default.Get("theme", "light") switch
        {
            "dark" => AppTheme.Dark,
            "auto" => AppTheme.Unspecified,
            _ => AppTheme.Light
        };
        return new Window(new AppShell());
    }
}
