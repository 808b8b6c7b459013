/*
 * A popup page whose buttons bind to one command: a "sqa" or "custom" parameter broadcasts the
 * matching MessagingCenter event, then closes every open popup; other parameters do nothing.
 */
using Mopups.Pages;
using Mopups.Services;
using MyExams.Compatibility;
using MyExams.Utils;
using System.Windows.Input;

namespace MyExams.Views.Popups
{
    public partial class FabPopupPage : PopupPage
    {
        public ICommand TabButtonPressed { get; private set; }
        public FabPopupPage()
        {
            InitializeComponent();
            TabButtonPressed = new Command(onTabPressed);
            // The page is its own binding context, so the XAML can bind to TabButtonPressed.
            this.BindingContext = this;
        }

        private async void onTabPressed(object obj)
        {
            // A press is dropped whenever the debounce check returns true.
            if (DebounceHandler.Debounce(1000))
                return;

            if (obj is string param)
            {
                if (param.Equals("sqa"))
                {
                    MessagingCenter.Send(this, Events.ADD_SQA);
                    await MopupService.Instance.PopAllAsync();
                }
                else if (param.Equals("custom"))
                {
                    MessagingCenter.Send(this, Events.ADD_CUSTOM);
                    await MopupService.Instance.PopAllAsync();
                }
            }
        }
    }
}
