using MyExams.Models.Entities;
using Newtonsoft.Json;

namespace MyExams.Services
{
    /// <summary>
    /// The user's exams, kept as JSON in the app's data folder, and the Qualifications Scotland exam
    /// list shipped with the app.
    /// </summary>
    public class DataStore
    {
        const string SqaExamsFile = "sqa_exams.json";

        readonly string _file = Path.Combine(FileSystem.AppDataDirectory, "exams.json");

        public List<Exam> GetTimetableItems() =>
            Load().OrderBy(exam => exam.Day.Date).ThenBy(exam => exam.StartTime).ToList();

        /// <summary>
        /// Adds a copy of a listed exam unless the same sitting is already in the timetable; false when it is.
        /// </summary>
        public bool TryAddCopy(Exam exam)
        {
            if (Load().Any(item => item.IsSameSitting(exam)))
                return false;
            AddExam(new Exam { subject = exam.subject, qualification = exam.qualification, paper = exam.paper, Day = exam.Day, StartTime = exam.StartTime, EndTime = exam.EndTime });
            return true;
        }

        public void AddExam(Exam exam)
        {
            var exams = Load();
            exam.Id = Guid.NewGuid().ToString();
            exams.Add(exam);
            Save(exams);
        }

        public void UpdateExam(Exam exam)
        {
            var exams = Load();
            var index = exams.FindIndex(item => item.Id == exam.Id);
            if (index < 0)
                return;
            exams[index] = exam;
            Save(exams);
        }

        public void DeleteExam(Exam exam)
        {
            var exams = Load();
            exams.RemoveAll(item => item.Id == exam.Id);
            Save(exams);
        }

        public async Task<List<Exam>> GetSqaExams()
        {
            using var stream = await FileSystem.OpenAppPackageFileAsync(SqaExamsFile);
            using var reader = new StreamReader(stream);
            return JsonConvert.DeserializeObject<List<Exam>>(await reader.ReadToEndAsync()) ?? new List<Exam>();
        }

        List<Exam> Load() => File.Exists(_file)
            ? JsonConvert.DeserializeObject<List<Exam>>(File.ReadAllText(_file)) ?? new List<Exam>()
            : new List<Exam>();

        void Save(List<Exam> exams) => File.WriteAllText(_file, JsonConvert.SerializeObject(exams, Formatting.Indented));
    }
}
