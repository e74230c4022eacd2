/*
 * Scores the balance results on the shared App.newTest when the page is built, and on each
 * appearance clears the hand-grip score and shows the summed component scores before the grip test
 * page is pushed.
 */
using System;
using PowerFrail.Dictionary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views {
    public partial class FuerzaManualInicio : ContentPage{
        public FuerzaManualInicio(){
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Thresholds are checked from the best result down, so the first match wins: tandem 5
            // gives 2.5, tandem 2 with semi-tandem 10 gives 5, and reaching no threshold gives 10.
            if (App.newTest.BalanceTandemCompleto >= 10){
                App.newTest.BalanceValue = 0;
            }
            else if (App.newTest.BalanceTandemCompleto >= 3){
                App.newTest.BalanceValue = 2.5;
            }
            else if (App.newTest.BalanceSemiTandem >= 10){
                App.newTest.BalanceValue = 5;
            }
            else if (App.newTest.BalancePiesJuntos >= 10){
                App.newTest.BalanceValue = 7.5;
            }
            else{
                App.newTest.BalanceValue = 10;
            }

        }
        public void HomeAction(object sender, EventArgs ea){
            Application.Current.MainPage = new NavigationPage(new Home());
        }
        public async void BackAction(object sender, EventArgs ea){
             await Navigation.PopAsync();    }
        public async void NextAction(object sender, EventArgs ea){
            await Navigation.PushAsync(new FuerzaManualTest());
        }
        protected override void OnAppearing(){

            base.OnAppearing();
            // Zeroing this first keeps a grip score from an earlier pass out of the displayed sum.
            App.newTest.HandGripValue = 0;
            var sum = App.newTest.IMCValue + App.newTest.BalanceValue + App.newTest.HandGripValue +
                      App.newTest.WalkValue + App.newTest.Pase;
            scoreLabel.Text = sum.ToString();
        }
    }
}
