/*
 * Collects a chair test's repetition count and time typed in by hand, checks them, and saves them
 * on the shared App.newTest before moving on to AskDxa. Bad input shows an alert and keeps the
 * user on this page. Home and Back offer two ways out: restart from Home or return one page.
 */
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
            // The built-in bar is hidden, so the Home and Back handlers below are this page's only
            // navigation.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public async void NextAction(object sender, EventArgs ea)
        {
 
            // Any integer passes this check, including zero or negative values. Only the time
            // field rejects zero.
            if (string.IsNullOrEmpty(repEntry.Text) || !int.TryParse(repEntry.Text, out int repetitions))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.AlertRepetitionsText, "OK");
            }
            else if (string.IsNullOrEmpty(timeEntry.Text) || !double.TryParse(timeEntry.Text, out double time) || time == 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.AlertTimeText, "OK");
            }
            else
            {
                // Reached only when both fields parse and time is nonzero. For example, "12" and
                // "9.5" store 12 and 9.5. The time is read using the current culture's decimal
                // separator.
                App.newTest.ChairRepetitions = repetitions;
                App.newTest.ChairTime = time;

                await Navigation.PushAsync(new AskDxa());
            }

        }
        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the whole navigation stack with a new one rooted at Home, discarding every
            // page pushed so far.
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
