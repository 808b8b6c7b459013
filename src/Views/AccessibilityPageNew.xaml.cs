/*
 * Opens external contact targets from a modal accessibility page: each tap handler calls MAUI's
 * Email or Launcher APIs and shows an alert if that throws, while Cancel closes the page.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;

namespace MyExams.Views;

public partial class AccessibilityPageNew : ContentPage
{
	public AccessibilityPageNew()
	{
		this.InitializeComponent();
	}
	
	private async void OnEmailTapped(object sender, EventArgs e)
	{
		try
		{
			var email = "accessibility@examboard.example";
			
			// When the platform can't compose mail, a mailto link through the launcher is tried
			// instead.
			if (Email.Default.IsComposeSupported)
			{
				var message = new EmailMessage
				{
					To = new List<string> { email },
					Subject = "Exam Board Mobile App Accessibility"
				};
				await Email.Default.ComposeAsync(message);
			}
			else
			{
				await Launcher.OpenAsync($"mailto:{email}");
			}
		}
		catch (Exception)
		{
			// Covers failures from either the compose or the mailto path.
			await DisplayAlert("Error", "Unable to open email client", "OK");
		}
	}
	
	private async void OnEASTapped(object sender, EventArgs e)
	{
		try
		{
			await Launcher.OpenAsync("https://www.equalityadvisoryservice.com/");
		}
		catch (Exception)
		{
			await DisplayAlert("Error", "Unable to open website", "OK");
		}
	}

	async void Cancel_Clicked(object sender, EventArgs e)
	{
		// Removes the topmost modal page, so this page must have been pushed modally.
		await Navigation.PopModalAsync();
	}
	
	private async void OnFeedbackFormTapped(object sender, EventArgs e)
	{
		try
		{
			await Launcher.OpenAsync("https://www.examboard.example/feedback.html?id=12");
		}
		catch (Exception)
		{
			await DisplayAlert("Error", "Unable to open website", "OK");
		}
	}
}
