using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualData : ContentPage
    {
        public int patientID;
        public ManualData()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public async void NextAction(object sender, EventArgs ea)
        {
 
            if (string.IsNullOrEmpty(repEntry.Text))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.AlertRepetitionsText, "OK");
            }
            else if (string.IsNullOrEmpty(timeEntry.Text) || Convert.ToDouble(timeEntry.Text) == 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.AlertTimeText, "OK");
            }
            else
            {
                App.newTest.ChairRepetitions = Convert.ToInt32(repEntry.Text);
                App.newTest.ChairTime = Convert.ToDouble(timeEntry.Text);

                await Navigation.PushAsync(new AskDxa());
            }

        }
        public void HomeAction(object sender, EventArgs ea)
        {
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new Home());
        }
        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
