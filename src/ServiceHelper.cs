namespace MyExams
{
    /// <summary>
    /// Hands out the app's services to code that the container does not build.
    /// </summary>
    public static class ServiceHelper
    {
        public static TService GetService<TService>() => Current.GetService<TService>()!;

        public static IServiceProvider Current => IPlatformApplication.Current!.Services;
    }
}
