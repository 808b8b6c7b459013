namespace StudyPlanner.Models.Export
{
    /// <summary>
    /// The shape of the timetable that ExportActivity hands to another app: exams grouped by subject.
    /// </summary>
    public class Subject
    {
        public string subjectName { get; set; } = "";

        public List<Exam> exams { get; set; } = new List<Exam>();
    }

    public class Exam
    {
        public string examName { get; set; } = "";

        public string date { get; set; } = "";
    }
}
