using CommunityToolkit.Mvvm.Input;
using MyExams.Models.IO;
using MyExams.Resources.Strings;
using MyExams.ViewModels;
using MyExams.Compatibility;
using MyExams.Utils;
using MyExams.Views.Popups;
namespace MyExams.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TimetablePage : ContentPage
{
	#region Constructors
	public TimetablePage()
	{
		InitializeComponent();
		BindingContext = ServiceHelper.GetService<TimetableViewModel>();
		ItemsListView.ItemTemplate = new DataTemplate(new ItemTemplateLoader(this).LoadDataTemplate);
		ItemsListView.GroupHeaderTemplate = new DataTemplate(new GroupHeaderTemplateLoader().LoadDataTemplate);
#if ANDROID
		ItemsListView.HandlerChanged += (s, e) => MyExams.Platforms.Android.AndroidListViewKeyboardHandler.ConfigureListViewKeyboard(ItemsListView);
#endif

		if (BindingContext is TimetableViewModel viewModel)
		{
			NotesEditor.TextChanged += (s, e) =>
			{
				if (viewModel.Settings.RemoveCharactersthatAreNotOnYourKeyboard)
				{
					var text = NotesEditor.Text;
					var filteredText = TextHelper.RemoveSpecialCharacters(text);
					if (text != filteredText)
					{
						NotesEditor.Text = filteredText;
					}
				}
			};
		}
	}
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        MessagingCenter.Unsubscribe<FabPopupPage>(this, Events.ADD_SQA);
        MessagingCenter.Unsubscribe<FabPopupPage>(this, Events.ADD_CUSTOM);

        if (BindingContext is TimetableViewModel vm)
            vm.OnDisappearing();
    }
    private async void OnLabelTapped(object sender, EventArgs e)
    {
        // On Android, open the native multi-choice dialog
#if ANDROID
        if (BindingContext is TimetableViewModel vm && sender is Microsoft.Maui.Controls.Button btn)
        {
            if (btn.BindingContext is TimetableLabelOption option && option.Name is not null)
            {
                var vmList = vm.LabelList.ToList();
                var current = new List<bool>(vmList.Count);
                foreach (var o in vmList) current.Add(o.IsSelected);
				var updated = DialogHelper.ShowFilterDialog(Dialog.Labels, vmList, current);
				if (updated.Count != vmList.Count)
                    return;

                vm.SetLabels(updated);
            }
        }
        return;
#endif
    }


	#endregion

	#region Templates
	private sealed partial class ItemTemplateLoader
	{
		private readonly TimetablePage root;

		internal ItemTemplateLoader(TimetablePage root) => this.root = root;
	}

	private sealed partial class GroupHeaderTemplateLoader
	{
		internal object LoadDataTemplate()
		{
			var headerLabel = new Label { FontAutoScalingEnabled = false };
			headerLabel.SetDynamicResource(VisualElement.StyleProperty, "ListLabelText");
			headerLabel.SetBinding(Label.TextProperty, "Heading");

			var stack = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			stack.Children.Add(headerLabel);

			var pill = new Frame { Content = stack };
			pill.SetDynamicResource(VisualElement.StyleProperty, "ListLabelPill");
			Grid.SetColumn(pill, 0);

			var grid = new Grid
			{
				Padding = new Thickness(16, 16, 16, 0),
				ColumnDefinitions = { new ColumnDefinition(GridLength.Auto) },
				RowDefinitions = { new RowDefinition(GridLength.Auto) }
			};
			grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FDFCF3"), Color.FromArgb("#283031"));
			grid.Children.Add(pill);

			return new ViewCell { View = grid };
		}
	}
	#endregion
}
