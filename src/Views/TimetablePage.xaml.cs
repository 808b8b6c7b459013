/*
 * Code-behind for a page listing exams: it passes sorting, edit mode, deletion marking, saving and
 * cancelling to the TimetableViewModel in BindingContext, and opens exam detail pages. The
 * viewmodel calls sit behind type checks, so they do nothing if BindingContext holds another type.
 * Each time the page appears it subscribes to the add choices sent from FabPopupPage and reloads
 * its items.
 */
using System.Text.Json;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Crashes;
using MyExams.Models.Entities;
using MyExams.ViewModels;
using MyExams.Utils;
using MyExams.Messages;
using System.ComponentModel.Design;
using MyExams.Views.GlobalBanner;
using Mopups.Services;
using MyExams.Compatibility;
using MyExams.Services;
using MyExams.Views.Popups;

namespace MyExams.Views
{
    public partial class TimetablePage : ContentPage
    {
		private async void ShowHelp(object sender, EventArgs e)
		{
			var popup = new PopupTimetable();

			try
			{
				// The handler is registered before the popup is shown so that lookups sent from
				// inside the help popup open details in lookup mode.
				WeakReferenceMessenger.Default.Register<LookupExamDetailsMessage>(this, async (r , data) =>
				{
                    await Navigation.PushAsync(new ExamDetailsPage(data.Value, lookupMode: true));
                });

                Shell.Current.CurrentPage.ShowPopup(popup);

				// Unregistering when the popup closes keeps later lookup messages from pushing
				// detail pages.
				popup.Popped += (s, args) =>
				{
					WeakReferenceMessenger.Default.Unregister<LookupExamDetailsMessage>(this);
				};
			}
			catch (Exception ex)
			{
				// Failures are reported rather than thrown, since an async void handler has no
				// caller to catch them.
				Crashes.TrackError(ex);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The FAB popup's choices lead to the add pages while this page is in front
			MessagingCenter.Subscribe<FabPopupPage>(this, Events.ADD_SQA, async sender => await Shell.Current.GoToAsync("newsqaexam"));
			MessagingCenter.Subscribe<FabPopupPage>(this, Events.ADD_CUSTOM, async sender => await Shell.Current.GoToAsync("newexam?type=custom"));
			(BindingContext as TimetableViewModel)?.LoadItems();
		}

		private async void sortPopup(object sender, EventArgs e)
		{
			var choice = await DisplayActionSheet("Order by", "Cancel", null, "Date", "A to Z");
			// Cancel or dismissing the sheet yields neither title, so the order stays unchanged.
			if (choice == "Date")
				(BindingContext as TimetableViewModel)?.SetOrder(TimetableOrder.Date);
			else if (choice == "A to Z")
				(BindingContext as TimetableViewModel)?.SetOrder(TimetableOrder.AToZ);
		}

		private void editClicked(object sender, EventArgs e)
		{
			if (BindingContext is TimetableViewModel vm)
				vm.IsEditModeOn = true;
		}

		private void Cancel_Clicked(object sender, EventArgs e) => (BindingContext as TimetableViewModel)?.CancelEdit();

		private void Save_Clicked(object sender, EventArgs e) => (BindingContext as TimetableViewModel)?.SaveDeletions();

		private void itemDeleteClick(object? sender, EventArgs e)
		{
			// Only a Button whose CommandParameter is an Exam marks anything.
			if (sender is Button { CommandParameter: Exam exam } && BindingContext is TimetableViewModel vm)
				vm.MarkForDeletion(exam);
		}

		private async void fabClick(object sender, EventArgs e) => await MopupService.Instance.PushAsync(new FabPopupPage());

		private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem is not Exam exam)
				return;
			// Clearing the selection lets the same row be tapped again; the null selection this
			// raises returns early at the check above.
			ItemsListView.SelectedItem = null;
			await Navigation.PushAsync(new ExamDetailsPage(exam, lookupMode: false));
		}
    }
}
