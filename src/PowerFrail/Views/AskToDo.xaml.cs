/*
 * A popup that asks for a number of chair repetitions from 1 to 50, with 5 preselected. It stores
 * the choice on App.newTest with the time reset to zero, then opens TimeRecorder and closes
 * itself.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskToDo : Rg.Plugins.Popup.Pages.PopupPage {
        public AskToDo() {
            InitializeComponent();

            BackgroundColor = new Color(0, 0, 0, 0.4);

            for (int i = 1; i <= 50; i++) {
                repetitionsPicker.Items.Add(i.ToString());
            }
            repetitionsPicker.SelectedIndex = 4;
        }

        async void CloseThis(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void NextAction(object sender, EventArgs e) {

            if (repetitionsPicker.SelectedIndex > -1) {
                // The picker index is one below the count, so index 9 stores 10 repetitions.
                App.newTest.ChairRepetitions = repetitionsPicker.SelectedIndex + 1;
                App.newTest.ChairTime = 0;
                await Navigation.PushAsync(new TimeRecorder());
            }

            // The popup closes even when nothing was picked.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
