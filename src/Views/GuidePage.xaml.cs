using System;
using Microsoft.Maui.ApplicationModel;
using MyExams.Models;
using MyExams.ViewModels;

namespace MyExams.Views;

public partial class GuidePage : ContentPage
{
    private GuideViewModel viewModel;

    public GuidePage()
    {
        InitializeComponent();

        NavigationPage.SetHasBackButton(this, false);
        NavigationPage.SetHasNavigationBar(this, true);

        BindingContext = viewModel = ServiceHelper.GetService<GuideViewModel>();
    }

    async void OnItemSelected(object sender, SelectionChangedEventArgs args)
    {
        // The handler runs again with an empty selection once SelectedItem is cleared below.
        if (args.CurrentSelection.Count == 0)
            return;

        if (args.CurrentSelection[0] is not GuideMenuItem item)
            return;

        var analyticsService = ServiceHelper.GetService<FirebaseEventTracker>();
        analyticsService.SendEvent(FirebaseEvents.URL_CLICKED, "url", item.Url);

        // Clearing the selection lets the same guide be tapped again; it re-raises
        // SelectionChanged with an empty selection.
        GuideListView.SelectedItem = null;

        try
        {
            await Browser.OpenAsync(item.Url, BrowserLaunchMode.External);
        }
        catch (Exception)
        {
            // Only one retry, with the same URL and launch mode; if it fails too, for example
            // with no browser on the device, the link stays unopened and the app carries on.
            try
            {
                await Browser.OpenAsync(item.Url, BrowserLaunchMode.External);
            }
            catch (Exception)
            {
            }
        }
    }
}
