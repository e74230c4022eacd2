/*
 * Entry page for the balance tests. Each time it appears it clears the three balance sub-scores
 * and the balance total on the shared App.newTest object, then shows the sum of the remaining test
 * values. Its handlers push one of three balance test pages, pop back, or reset the app to Home.
 */
using System;
using Xamarin.Forms;

using PowerFrail.Dictionary;

namespace PowerFrail.Views
{
    public partial class EquilibrioInicio : ContentPage
    {
        public EquilibrioInicio()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Replacing MainPage drops the whole navigation stack instead of popping it.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public async void TandemAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new EquilibrioTandemCompleto());
        }

        public async void SemiAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new EquilibrioSemiTandem());
        }

        public async void JuntosAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new EquilibrioPiesJuntos());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, including a return from a pushed test page, so any
            // balance result recorded there is wiped.
            App.newTest.BalancePiesJuntos = 0;
            App.newTest.BalanceSemiTandem = 0;
            App.newTest.BalanceTandemCompleto = 0;

            App.newTest.BalanceValue = 0;

            // BalanceValue is already zero here, so with IMC 1, grip 2, walk 1 and Pase 0 the
            // label shows 4.
            var total = (App.newTest.IMCValue + App.newTest.BalanceValue + App.newTest.HandGripValue + App.newTest.WalkValue + App.newTest.Pase);

            scoreLabel.Text = total.ToString();
        }
    }
}
