namespace MyExams
{
    public static class Constants
    {
        /// <summary>"test" marks a test build in the menu's version label.</summary>
        public static readonly string APP_MODE = "live";

        public const string APP_CENTER_SECRET = "android=00000000-0000-0000-0000-000000000000";
    }
}
