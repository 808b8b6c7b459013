/*
 * Code-behind for the privacy policy page: tapping the policy opens its web page through Launcher,
 * and an alert appears if opening throws.
 */
namespace MyExams.Views;

public partial class PrivacyPolicyNew : ContentPage
{
	public PrivacyPolicyNew()
	{
		this.InitializeComponent();
	}

	private async void OnPolicyTapped(object sender, EventArgs e)
	{
		try
		{
			await Launcher.OpenAsync("https://www.examboard.example/privacy.html");
		}
		catch (Exception)
		{
			await DisplayAlert("Error", "Unable to open website", "OK");
		}
	}
}
