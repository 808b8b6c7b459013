// Stand-in for Microsoft App Center (Microsoft.AppCenter, .Analytics, .Crashes), which no registry here
// serves: Start names the services that run, and each running service records what it is given, in
// memory, for the run to read. Nothing is sent anywhere.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> s_started = new();

        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            lock (s_started)
                s_started.UnionWith(services);
        }

        internal static bool IsStarted(Type service)
        {
            lock (s_started)
                return s_started.Contains(service);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public record TrackedEvent(string Name, IReadOnlyDictionary<string, string> Properties);

    public class Analytics
    {
        static readonly List<TrackedEvent> s_events = new();

        /// <summary>The events tracked since the service started.</summary>
        public static IReadOnlyList<TrackedEvent> Events
        {
            get
            {
                lock (s_events)
                    return s_events.ToList();
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
                return;
            lock (s_events)
                s_events.Add(new TrackedEvent(name, new Dictionary<string, string>(properties ?? new Dictionary<string, string>())));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public record TrackedError(Exception Exception, IReadOnlyDictionary<string, string> Properties);

    public class ErrorAttachmentLog
    {
    }

    public class Crashes
    {
        static readonly List<TrackedError> s_errors = new();

        /// <summary>The errors tracked since the service started.</summary>
        public static IReadOnlyList<TrackedError> Errors
        {
            get
            {
                lock (s_errors)
                    return s_errors.ToList();
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string>? properties = null, params ErrorAttachmentLog[] attachments)
        {
            if (!AppCenter.IsStarted(typeof(Crashes)))
                return;
            lock (s_errors)
                s_errors.Add(new TrackedError(exception, new Dictionary<string, string>(properties ?? new Dictionary<string, string>())));
        }
    }
}
