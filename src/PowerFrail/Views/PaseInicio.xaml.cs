/*
 * Shows a score summed from the values stored on the shared App.newTest, clearing its phase fields
 * each time the page appears; buttons reset navigation to Home, go back, or push the first phase
 * test.
 */
using System;
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using PowerFrail.Data;
using Rg.Plugins.Popup.Services;

namespace PowerFrail.Views
{
    public partial class PaseInicio : ContentPage
    {

        public PaseInicio()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        #region Actions


        public void HomeAction(object sender, EventArgs ea)
        {
            // Replacing MainPage discards the whole navigation stack instead of pushing onto it.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }
             
        public async void NextAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new PaseTestOne());
        }

        #endregion

        #region Events

        protected override void OnAppearing()
        {
            base.OnAppearing();
            #region Fases all to 0
            // Runs on every appearance, including returning by back, so earlier phase results are
            // cleared.
            App.newTest.Pase = 0;
            App.newTest.PaseOne = 0;
            App.newTest.PaseTwo = 0;
            App.newTest.PaseWork = 0;
            #endregion

            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();

            // Pase was just zeroed and adds nothing; values 1, 2, 3 and 4 show "10".
            double value = App.newTest.IMCValue + App.newTest.BalanceValue + App.newTest.HandGripValue + App.newTest.WalkValue  + App.newTest.Pase;
            scoreLabel.Text = value.ToString();
        }

        #endregion
    }
}
