/*
 * Holds the app's usage event names as string constants and sends events through App Center
 * Analytics. An event goes either as a bare name or with one key-value property attached. The
 * tracker keeps no state, so each call stands alone and the container can share one instance.
 */
using Microsoft.AppCenter.Analytics;

namespace MyExams
{
    /// <summary>
    /// Paired names such as TIMETABLE_CLICKED_HAMBURGER and TIMETABLE_CLICKED_HOMEPAGE keep the
    /// same action, reached from two places, as separate events.
    /// </summary>
    public static class FirebaseEvents
    {
        public const string REPORT_ISSUE = "report_issue";
        public const string TIMETABLE_CLICKED_HAMBURGER = "timetable_clicked_hamburger";
        public const string GUIDES_CLICKED_HAMBURGER = "guides_clicked_hamburger";
        public const string EXPORT_CLICKED_HAMBURGER = "export_clicked_hamburger";
        public const string PRIVACY_POLICY_VIEWED_HAMBURGER = "privacy_policy_viewed_hamburger";
        public const string ACCESSIBILITY_VIEWED_HAMBURGER = "accessibility_viewed_hamburger";
        public const string TIMETABLE_CLICKED_HOMEPAGE = "timetable_clicked_homepage";
        public const string GUIDES_CLICKED_HOMEPAGE = "guides_clicked_homepage";
        public const string EXPORT_CLICKED_HOMEPAGE = "export_clicked_homepage";
        public const string URL_CLICKED = "url_clicked";
    }

    /// <summary>
    /// Sends the app's usage events to App Center's Analytics.
    /// </summary>
    public class FirebaseEventTracker
    {
        public void SendEvent(string name) => Analytics.TrackEvent(name);

        /// <summary>
        /// The single key and value go into a one-entry dictionary, the form in which TrackEvent
        /// takes event properties.
        /// </summary>
        public void SendEvent(string name, string key, string value) =>
            Analytics.TrackEvent(name, new Dictionary<string, string> { { key, value } });
    }
}
