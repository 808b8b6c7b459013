/*
 * Supplies the home page's fixed menu entries and an updating flag that the page can bind to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MyExams.Models;

namespace MyExams.ViewModels
{
    public partial class HomeViewModel : ObservableObject
    {
        /// <summary>
        /// Each entry's id is one of HomepageMenuItem's constants, so code can tell entries apart
        /// by id rather than by the title shown.
        /// </summary>
        public List<HomepageMenuItem> Items { get; } = new List<HomepageMenuItem>
        {
            new HomepageMenuItem { id = HomepageMenuItem.Timetable, Title = "My timetable", Content = "See your exams, add Qualifications Scotland or custom exams and keep notes.", Image = "home_timetable.png" },
            new HomepageMenuItem { id = HomepageMenuItem.Guides, Title = "Guides", Content = "Guides to help you prepare for your exams.", Image = "home_guides.png" },
            new HomepageMenuItem { id = HomepageMenuItem.Export, Title = "Export", Content = "Share your exam timetable.", Image = "home_export.png" }
        };

        /// <summary>
        /// The toolkit's source generator implements this partial property, so setting it raises
        /// PropertyChanged.
        /// </summary>
        [ObservableProperty]
        public partial bool IsUpdating { get; set; }
    }
}
