/*
 * Plain data types for the app's menus and lists: an enum of menu destinations, home-page and
 * guide entries, and a List subclass that carries a heading so a grouped list can show one per
 * group.
 */
namespace MyExams.Models
{
    public enum MenuItemType
    {
        Home,
        Timetable,
        AddELNORIO,
        AddCustom,
        Guides,
        Export,
        Privacy,
        Accessibility,
        About,
        Light,
        Dark
    }

    public class HomepageMenuItem
    {
        /// <summary>
        /// HomeViewModel sets each entry's id from these constants.
        /// </summary>
        public const string Timetable = "timetable";
        public const string Guides = "guides";
        public const string Export = "export";

        public string id { get; set; } = "";

        public string Title { get; set; } = "";

        public string Content { get; set; } = "";

        public string Image { get; set; } = "";
    }

    public class GuideMenuItem
    {
        public string Title { get; set; } = "";

        public string Url { get; set; } = "";
    }

    /// <summary>
    /// A list group headed by Heading, for grouped lists.
    /// </summary>
    public class Grouping<T> : List<T>
    {
        /// <summary>
        /// The items are copied into the list when it is built, so later changes to the source
        /// sequence do not show up here.
        /// </summary>
        public Grouping(string heading, IEnumerable<T> items) : base(items)
        {
            Heading = heading;
        }

        public string Heading { get; }
    }
}
