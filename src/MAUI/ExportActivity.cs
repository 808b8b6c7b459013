#if ANDROID
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MyExams.Models.Entities;
using MyExams.Services;
using Newtonsoft.Json;
using StudyPlanner.Models.Export;


namespace MyExams.MAUI
{
    [Activity(Name = "com.pelrorio.myexams.ExportActivity",
          Theme = "@style/Maui.SplashTheme",
          LaunchMode = LaunchMode.SingleTop,
          Exported = true,
          NoHistory = true,         
          ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.UiMode | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ExportActivity : Activity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HandleExportRequest();
        }

        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
            HandleExportRequest();
        }

        private void HandleExportRequest()
        {
            try
            {
                if (Intent?.Action == "com.pelrorio.myexams.ExportActivity")
                {
                    var json = BuildJsonString();
                    var result = new Intent();
                    result.PutExtra("exams", json);
                    SetResult(Result.Ok, result);
                }
                else
                {
                    SetResult(Result.Canceled);
                }
            }
            catch (System.Exception)
            {
                SetResult(Result.Canceled);
            }
            finally
            {
                Finish();
            }
        }

        private string BuildJsonString()
        {
            var dataStore = ServiceHelper.GetService<DataStore>();
            var subjects = new List<Subject>();
            foreach (var group in dataStore.GetTimetableItems().GroupBy(item => item.subject))
            {
                var subjectItem = new Subject { subjectName = group.Key, exams = new List<StudyPlanner.Models.Export.Exam>() };
                foreach (MyExams.Models.Entities.Exam item in group)
                {
                    var exam = new StudyPlanner.Models.Export.Exam
                    {
                        examName = $"{item.qualification} {item.paper}",
                        date = item.Day.ToString("s")
                    };
                    subjectItem.exams.Add(exam);
                }
                subjects.Add(subjectItem);
            }
            return JsonConvert.SerializeObject(subjects);
        }
    }
}
#endif
