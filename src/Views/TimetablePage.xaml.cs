using System.Text.Json;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Crashes;
using MyExams.Domain;
using MyExams.ViewModels;
using MyExams.Utils;
using MyExams.Messages;
using MyExams.Strings;
using System.ComponentModel.Design;
using MyExams.Views.GlobalBanner;

namespace MyExams.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetablePage : ContentPage
    {
		public TimetablePage()
		{
			InitializeComponent();
        }

		private async void ShowHelp(object sender, EventArgs e)
		{
			var popup = new PopupTimetable();

			try
			{
				// Registration happens before the popup shows so a lookup sent from the popup
				// reaches this page, which then opens the exam details in lookup mode.
				WeakReferenceMessenger.Default.Register<LookupExamDetailsMessage>(this, async (r , data) =>
				{
                    var exam = (Exam)data.Value;

                    await Navigation.PushAsync(new ExamDetailsPage(exam, lookupMode: true));
                });

                Shell.Current.CurrentPage.ShowPopup(popup);

				popup.Popped += (s, args) =>
				{
					// Unregistering when the popup closes keeps a later popup from adding a second
					// handler for the same message type on this page.
					WeakReferenceMessenger.Default.Unregister<LookupExamDetailsMessage>(this);
				};
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}
    }
}
