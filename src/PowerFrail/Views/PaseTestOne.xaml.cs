/*
 * Collects the answers to five questions, each given as a pair of pickers: a day count from 0 to 7
 * and one of four duration choices. The constructor fills every picker and selects its first
 * entry. NextAction turns each pair into a table value, multiplies it by a per-question weight,
 * and stores the sum in the shared App.newTest.PaseOne before pushing PaseTestTwo. OnAppearing
 * zeroes the shared scores whenever the page is shown, so results from a later page are dropped
 * when the user comes back. OpenMessage shows a help popup chosen by the tapped button's ClassId.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using PowerFrail.Dictionary;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaseTestOne : ContentPage
    {
        /// <summary>
        /// Runs once per page instance, so the picker items and starting selections are set up only
        /// when the page is first created, not each time it reappears.
        /// </summary>
        public PaseTestOne()
        {
            // Must run first, because the named pickers are created from the XAML here and are
            // null before this call.
            InitializeComponent();

            // Hides the bar, so leaving the page relies on the page's own controls wired to
            // BackAction and HomeAction.
            NavigationPage.SetHasNavigationBar(this, false);

            // The order of these four items matters: NextAction reads only SelectedIndex 0 to 3
            // and maps it to a column of its score table, so reordering them would change every
            // score.
            hoursOnePicker.Items.Add(AppResources.HoursOneText.ToString());
            hoursOnePicker.Items.Add(AppResources.HoursTwoText.ToString());
            hoursOnePicker.Items.Add(AppResources.HoursThreeText.ToString());
            hoursOnePicker.Items.Add(AppResources.HoursFourText.ToString());
            // Index 0 is the first duration choice. Together with a day count of 0 it adds nothing
            // to the score.
            hoursOnePicker.SelectedIndex = 0;

            hoursTwoPicker.Items.Add(AppResources.HoursOneText.ToString());            
            hoursTwoPicker.Items.Add(AppResources.HoursTwoText.ToString());
            hoursTwoPicker.Items.Add(AppResources.HoursThreeText.ToString());
            hoursTwoPicker.Items.Add(AppResources.HoursFourText.ToString());
            hoursTwoPicker.SelectedIndex = 0;

            hoursThreePicker.Items.Add(AppResources.HoursOneText.ToString());            
            hoursThreePicker.Items.Add(AppResources.HoursTwoText.ToString());
            hoursThreePicker.Items.Add(AppResources.HoursThreeText.ToString());
            hoursThreePicker.Items.Add(AppResources.HoursFourText.ToString());
            hoursThreePicker.SelectedIndex = 0;

            hoursFourPicker.Items.Add(AppResources.HoursOneText.ToString());            
            hoursFourPicker.Items.Add(AppResources.HoursTwoText.ToString());
            hoursFourPicker.Items.Add(AppResources.HoursThreeText.ToString());
            hoursFourPicker.Items.Add(AppResources.HoursFourText.ToString());
            hoursFourPicker.SelectedIndex = 0;

            hoursFivePicker.Items.Add(AppResources.HoursOneText.ToString());            
            hoursFivePicker.Items.Add(AppResources.HoursTwoText.ToString());
            hoursFivePicker.Items.Add(AppResources.HoursThreeText.ToString());
            hoursFivePicker.Items.Add(AppResources.HoursFourText.ToString());
            hoursFivePicker.SelectedIndex = 0;

            // Eight entries, 0 through 7, added in order, so each day picker's SelectedIndex
            // equals the chosen number of days and NextAction uses it directly as that count.
            for (int i=0; i<8; i++)
            {
                daysOnePicker.Items.Add(i.ToString());
                daysTwoPicker.Items.Add(i.ToString());
                daysThreePicker.Items.Add(i.ToString());
                daysFourPicker.Items.Add(i.ToString());
                daysFivePicker.Items.Add(i.ToString());
            }

            // Starting at 0 days means an unanswered question scores 0, since NextAction has no
            // branch for a day count of 0.
            daysOnePicker.SelectedIndex = 0;
            daysTwoPicker.SelectedIndex = 0;
            daysThreePicker.SelectedIndex = 0;
            daysFourPicker.SelectedIndex = 0;
            daysFivePicker.SelectedIndex = 0;
        }

        /// <summary>
        /// Replaces the app's main page with a new NavigationPage rooted at Home, which drops the
        /// whole current stack, this page included, instead of popping back through it.
        /// </summary>
        public void HomeAction(Object sender, EventArgs ea)
        {
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(Object sender, EventArgs ea)
        {
            // Returns to the previous page on the navigation stack. Nothing from this page is
            // saved here.
            await Navigation.PopAsync();
        }

        public async void OpenMessage(Object sender, EventArgs ea)
        {
            // Expects the handler to be attached to Buttons only. The ClassId set in the XAML
            // picks which help text is shown.
            var button = (sender as Button);
            string message;

            switch (button.ClassId)
            {
                case "MessageOne":
                    message = AppResources.PaseOneQuestionOneHelpText;
                    break;
                case "MessageTwo":
                    message = AppResources.PaseOneQuestionTwoHelpText;
                    break;
                case "MessageThree":
                    message = AppResources.PaseOneQuestionThreeHelpText;
                    break;
                case "MessageFour":
                    message = AppResources.PaseOneQuestionFourHelpText;
                    break;
                case "MessageFive":
                    message = AppResources.PaseOneQuestionFiveHelpText;
                    break;
                // Any ClassId not listed above shows the app title instead of a help text.
                default:
                    message = "Power Frail";
                    break;
            }

            // Shows the text in a popup over this page, using the Rg.Plugins.Popup navigation
            // stack rather than the page's own.
            await PopupNavigation.Instance.PushAsync(new PopUpPoseInfo(message));
        }

        public async void NextAction(Object sender, EventArgs ea)
        {
            // Each question starts at 0 and keeps that value when its day count is 0, because none
            // of the branches below matches 0.
            double paseOne = 0.00;
            double paseTwo = 0.00;
            double paseThree = 0.00;
            double paseFour = 0.00;
            double paseFive = 0.00;

            // Both values are picker indices. Days run 0 to 7 and map to three bands: 1–2, 3–4 and
            // 5 or more. Within a band, duration indices 0, 1 and 2 pick the first three values,
            // and any other index takes the last one.
            int hOne = hoursOnePicker.SelectedIndex;
            int dOne = daysOnePicker.SelectedIndex;

            // Example: 3 days with the third duration choice (index 2) selects 1.50, and the
            // weight of 20 below makes 30.0.
            if (dOne == 1 || dOne == 2)
            {
                if (hOne == 0)
                {
                    paseOne = 0.11;
                }
                else if (hOne == 1)
                {
                    paseOne = 0.32;
                }
                else if (hOne == 2)
                {
                    paseOne = 0.64;
                }
                else
                {
                    paseOne = 1.07;
                }
            }
            else if (dOne == 3 || dOne == 4)
            {
                if (hOne == 0)
                {
                    paseOne = 0.25;
                }
                else if (hOne == 1)
                {
                    paseOne = 0.75;
                }
                else if (hOne == 2)
                {
                    paseOne = 1.50;
                }
                else
                {
                    paseOne = 2.50;
                }
            }
            else if (dOne > 4)
            {
                if (hOne == 0)
                {
                    paseOne = 0.43;
                }
                else if (hOne == 1)
                {
                    paseOne = 1.29;
                }
                else if (hOne == 2)
                {
                    paseOne = 2.57;
                }
                else
                {
                    paseOne = 4.29;
                }
            }
            // Weight for question one. The five questions use weights 20, 21, 23, 23 and 30, so
            // equal answers count more for later questions.
            paseOne *= 20;

            // Same band and column table as question one. Only the weight applied after it
            // differs.
            int hTwo = hoursTwoPicker.SelectedIndex;
            int dTwo = daysTwoPicker.SelectedIndex;

            if (dTwo == 1 || dTwo == 2)
            {
                if (hTwo == 0)
                {
                    paseTwo = 0.11;
                }
                else if (hTwo == 1)
                {
                    paseTwo = 0.32;
                }
                else if (hTwo == 2)
                {
                    paseTwo = 0.64;
                }
                else
                {
                    paseTwo = 1.07;
                }
            }
            else if (dTwo == 3 || dTwo == 4)
            {
                if (hTwo == 0)
                {
                    paseTwo = 0.25;
                }
                else if (hTwo == 1)
                {
                    paseTwo = 0.75;
                }
                else if (hTwo == 2)
                {
                    paseTwo = 1.50;
                }
                else
                {
                    paseTwo = 2.50;
                }
            }
            else if (dTwo > 4)
            {
                if (hTwo == 0)
                {
                    paseTwo = 0.43;
                }
                else if (hTwo == 1)
                {
                    paseTwo = 1.29;
                }
                else if (hTwo == 2)
                {
                    paseTwo = 2.57;
                }
                else
                {
                    paseTwo = 4.29;
                }
            }
            // Weight for question two. Example: 5 days with duration index 0 gives 0.43 × 21 =
            // 9.03.
            paseTwo *= 21;

            int hThree = hoursThreePicker.SelectedIndex;
            int dThree = daysThreePicker.SelectedIndex;

            if (dThree == 1 || dThree == 2)
            {
                if (hThree == 0)
                {
                    paseThree = 0.11;
                }
                else if (hThree == 1)
                {
                    paseThree = 0.32;
                }
                else if (hThree == 2)
                {
                    paseThree = 0.64;
                }
                else
                {
                    paseThree = 1.07;
                }
            }
            else if (dThree == 3 || dThree == 4)
            {
                if (hThree == 0)
                {
                    paseThree = 0.25;
                }
                else if (hThree == 1)
                {
                    paseThree = 0.75;
                }
                else if (hThree == 2)
                {
                    paseThree = 1.50;
                }
                else
                {
                    paseThree = 2.50;
                }
            }
            else if (dThree > 4)
            {
                if (hThree == 0)
                {
                    paseThree = 0.43;
                }
                else if (hThree == 1)
                {
                    paseThree = 1.29;
                }
                else if (hThree == 2)
                {
                    paseThree = 2.57;
                }
                else
                {
                    paseThree = 4.29;
                }
            }
            // Weight for question three.
            paseThree *= 23;

            int hFour = hoursFourPicker.SelectedIndex;
            int dFour = daysFourPicker.SelectedIndex;

            if (dFour == 1 || dFour == 2)
            {
                if (hFour == 0)
                {
                    paseFour = 0.11;
                }
                else if (hFour == 1)
                {
                    paseFour = 0.32;
                }
                else if (hFour == 2)
                {
                    paseFour = 0.64;
                }
                else
                {
                    paseFour = 1.07;
                }
            }
            else if (dFour == 3 || dFour == 4)
            {
                if (hFour == 0)
                {
                    paseFour = 0.25;
                }
                else if (hFour == 1)
                {
                    paseFour = 0.75;
                }
                else if (hFour == 2)
                {
                    paseFour = 1.50;
                }
                else
                {
                    paseFour = 2.50;
                }
            }
            else if (dFour > 4)
            {
                if (hFour == 0)
                {
                    paseFour = 0.43;
                }
                else if (hFour == 1)
                {
                    paseFour = 1.29;
                }
                else if (hFour == 2)
                {
                    paseFour = 2.57;
                }
                else
                {
                    paseFour = 4.29;
                }
            }
            // Weight for question four, the same as question three.
            paseFour *= 23;

            int hFive = hoursFivePicker.SelectedIndex;
            int dFive = daysFivePicker.SelectedIndex;

            if (dFive == 1 || dFive == 2)
            {
                if (hFive == 0)
                {
                    paseFive = 0.11;
                }
                else if (hFive == 1)
                {
                    paseFive = 0.32;
                }
                else if (hFive == 2)
                {
                    paseFive = 0.64;
                }
                else
                {
                    paseFive = 1.07;
                }
            }
            else if (dFive == 3 || dFive == 4)
            {
                if (hFive == 0)
                {
                    paseFive = 0.25;
                }
                else if (hFive == 1)
                {
                    paseFive = 0.75;
                }
                else if (hFive == 2)
                {
                    paseFive = 1.50;
                }
                else
                {
                    paseFive = 2.50;
                }
            }
            else if (dFive > 4)
            {
                if (hFive == 0)
                {
                    paseFive = 0.43;
                }
                else if (hFive == 1)
                {
                    paseFive = 1.29;
                }
                else if (hFive == 2)
                {
                    paseFive = 2.57;
                }
                else
                {
                    paseFive = 4.29;
                }
            }
            // Weight for question five, the largest of the five. Example: 7 days with the last
            // duration choice gives 4.29 × 30 = 128.7.
            paseFive *= 30;

            // The highest possible total is 4.29 × (20+21+23+23+30) = 4.29 × 117 = 501.93. The
            // lowest is 0, when every day count is 0. The total goes into the shared test object
            // for the pages that follow.
            App.newTest.PaseOne = paseOne + paseTwo + paseThree + paseFour + paseFive;

            // This page stays on the stack underneath, so the back button returns to it. Its
            // OnAppearing then clears the scores again, while the picker selections are kept.
            await Navigation.PushAsync(new PaseTestTwo());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs every time the page appears, including on return from PaseTestTwo, so any
            // earlier values of these four shared scores are discarded and must be computed again
            // by answering forward.
            App.newTest.Pase = 0.00;
            App.newTest.PaseOne = 0.00;
            App.newTest.PaseTwo = 0.00;
            App.newTest.PaseWork = 0.00;

            // The sum is taken right after the zeroing above, so the label shows 0 each time the
            // page appears.
            var resultado = App.newTest.PaseOne + App.newTest.PaseTwo + App.newTest.PaseWork;
            scoreLabel.Text = resultado.ToString();
        }
    }
}
