/*
 * Shows the result of a test. The constructor adds up five score fields of the given test and uses
 * the total to pick one of three bands. Each band sets the score text, a shared colour for the
 * frame, label and box, and a recommendation. The handlers either reset the app to a fresh Home
 * page or push patient details onto the stack.
 */
using System;

using Xamarin.Forms;

using PowerFrail.Data;
using PowerFrail.Tables;

using PowerFrail.Dictionary;

namespace PowerFrail.Views
{
    public partial class ResultadosFTS : ContentPage
    {
        public ResultadosFTS(TestClass test)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            testLabel.Text = test.TestName;
            //RESULTS
            double results = test.IMCValue + test.BalanceValue + test.HandGripValue + test.WalkValue + test.Pase;
            // Totals above 25 go to the first band. From 20 to 25 inclusive is the middle band, so
            // exactly 25 shows the second recommendation. Below 20 shows the third, with the same
            // text as the middle band.
            if(results>25)
            {
                textScore.Text = AppResources.FragileText;
                textScore.TextColor = Color.FromHex("#F07960");
                frameScore.BorderColor = Color.FromHex("#F07960");
                labelScore.TextColor = Color.FromHex("#F07960");
                boxScore.BackgroundColor = Color.FromHex("#F07960");
                resultLabel.Text = AppResources.RecommendationOneText;
            }
            else if(results>=20)
            {
                textScore.Text = AppResources.NoFragileText;
                textScore.TextColor = Color.FromHex("#E2B649");
                frameScore.BorderColor = Color.FromHex("#E2B649");
                labelScore.TextColor = Color.FromHex("#E2B649");
                boxScore.BackgroundColor = Color.FromHex("#E2B649");
                resultLabel.Text = AppResources.RecommendationTwoText;
            }
            else
            {
                textScore.Text = AppResources.NoFragileText;
                textScore.TextColor = Color.FromHex("#70AA41");
                frameScore.BorderColor = Color.FromHex("#70AA41");
                labelScore.TextColor = Color.FromHex("#70AA41");
                boxScore.BackgroundColor = Color.FromHex("#70AA41");
                resultLabel.Text = AppResources.RecommendationThreeText;
            }
            // Uses default double formatting, so a total of 21.5 shows as "21.5".
            labelScore.Text = results.ToString();
        }

        //Functions
        public void HomeAction(object sender, EventArgs ea)
        {
            // Replacing MainPage drops the current navigation stack instead of popping back
            // through it.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void PatientAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new PatientDetails());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page appears, so the light status bar style is applied again on
            // return.
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
        }
    }
}
