namespace MyExams.Utils
{
    public static class Events
    {
        public const string ADD_SQA = "add_sqa";
        public const string ADD_CUSTOM = "add_custom";
    }

    public static class DebounceHandler
    {
        static DateTime _last = DateTime.MinValue;

        /// <summary>
        /// True when called again within the given milliseconds of the last accepted call: the caller
        /// then ignores the tap.
        /// </summary>
        public static bool Debounce(int milliseconds)
        {
            var now = DateTime.UtcNow;
            if ((now - _last).TotalMilliseconds < milliseconds)
                return true;
            _last = now;
            return false;
        }
    }
}
