/*
 * A translucent popup that offers the numbers 1 to 59, defaulting to 10, stores the pick as the
 * shared test's ChairTime, opens the time recorder and then closes itself.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskTime {
        public AskTime() {
            InitializeComponent();

            BackgroundColor = new Color(0, 0, 0, 0.4);

            for (int i = 1; i < 60; i++) {
                timePicker.Items.Add(i.ToString());
            }
            timePicker.SelectedIndex = 9;
        }

        async void CloseThis(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
        }



        private async void NextAction(object sender, EventArgs e) {

            if (timePicker.SelectedIndex > -1) {
                // Item i sits at index i-1, so adding one restores the shown number: index 9 gives
                // 10.
                App.newTest.ChairTime = timePicker.SelectedIndex + 1;
                await Navigation.PushAsync(new TimeRecorder());
            }

            // Runs even with no selection, so the popup always closes.
            await PopupNavigation.Instance.PopAsync(true);
        }

    }

}
