using Newtonsoft.Json;

namespace MyExams.Models.Entities
{
    /// <summary>
    /// One exam in the timetable, or in the Qualifications Scotland list.
    /// </summary>
    public class Exam
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        public string subject { get; set; } = "";

        public string qualification { get; set; } = "";

        public string? paper { get; set; }

        [JsonProperty("day")]
        public DateTime Day { get; set; }

        [JsonProperty("start")]
        public TimeSpan StartTime { get; set; }

        [JsonProperty("end")]
        public TimeSpan EndTime { get; set; }

        [JsonIgnore]
        public string DayStr => Day.ToString("ddd d MMM");

        [JsonIgnore]
        public string StartTimeEndTimeStr => $"{StartTime:hh\\:mm} - {EndTime:hh\\:mm}";

        /// <summary>
        /// The subject search: the subject holds the typed text, ignoring case and surrounding spaces.
        /// </summary>
        public bool SubjectMatches(string text) => subject.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Two exams are the same sitting when subject, qualification, paper and day all match.
        /// </summary>
        public bool IsSameSitting(Exam other) =>
            subject == other.subject && qualification == other.qualification && paper == other.paper && Day.Date == other.Day.Date;
    }
}
