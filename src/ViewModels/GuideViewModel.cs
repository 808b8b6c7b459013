/*
 * Supplies the guides page with a fixed list of guide links, grouped under headings so that a
 * grouped list shows each heading above its entries.
 */
using MyExams.Models;

namespace MyExams.ViewModels
{
    public class GuideViewModel
    {
        /// <summary>
        /// Built once per view model; the container registers this view model as transient, so each
        /// resolve gets a fresh copy of the list.
        /// </summary>
        public List<Grouping<GuideMenuItem>> Items { get; } = new List<Grouping<GuideMenuItem>>
        {
            new Grouping<GuideMenuItem>("Preparing for exams", new[]
            {
                new GuideMenuItem { Title = "Revision tips", Url = "https://www.examboard.example/guides/revision" },
                new GuideMenuItem { Title = "Making a study plan", Url = "https://www.examboard.example/guides/study-plan" }
            }),
            new Grouping<GuideMenuItem>("On the day", new[]
            {
                new GuideMenuItem { Title = "What to bring to your exam", Url = "https://www.examboard.example/guides/exam-day" },
                new GuideMenuItem { Title = "Exam rules", Url = "https://www.examboard.example/guides/rules" }
            })
        };
    }
}
