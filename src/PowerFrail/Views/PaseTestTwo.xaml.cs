/*
 * Second page of a PASE questionnaire. Each question is a pair of checkboxes in a grid that act as
 * yes/no, and help buttons open a popup with text for that question. Next adds fixed points for
 * each "yes" into App.newTest.PaseTwo, then pushes PaseTestWork. On appearing, the page resets its
 * own score and the work score, so coming back here drops those later results.
 */
using PowerFrail.Custom;
using PowerFrail.Views;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace PowerFrail.Views
{
    public partial class PaseTestTwo : ContentPage
    {
        public PaseTestTwo()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the main page with a new stack rooted at Home instead of popping, so the
            // questionnaire pages are discarded.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public void SetYes(object sender, EventArgs ea)
        {
            // Expects the yes box at child 0 and the no box at child 1 of the sender's grid;
            // ticking one clears the other, like radio buttons.
            var grid = (sender as Checkbox).Parent as Grid;
            ((grid.Children[0] as Checkbox).Checked, (grid.Children[1] as Checkbox).Checked) = (true, false);
        }

        public void SetNo(object sender, EventArgs ea)
        {
            var grid = (sender as Checkbox).Parent as Grid;
            ((grid.Children[0] as Checkbox).Checked, (grid.Children[1] as Checkbox).Checked) = (false, true);
        }

        public async void OpenMessage(object sender, EventArgs ea)
        {
            string texto;
            // The help button's ClassId selects the text, and any other id falls back to the app
            // name.
            switch ((sender as Button).ClassId)
            {
                case "MessageOne":
                    texto = Dictionary.AppResources.PaseTwoQuestionOneHelpText;
                    break;
                case "MessageTwo":
                    texto = Dictionary.AppResources.PaseTwoQuestionTwoHelpText;
                    break;
                case "MessageThree":
                    texto = Dictionary.AppResources.PaseTwoQuestionThreeHelpText;
                    break;
                case "MessageFour":
                    texto = Dictionary.AppResources.PaseTwoQuestionFourHelpText;
                    break;
                case "MessageFive":
                    texto = Dictionary.AppResources.PaseTwoQuestionFiveHelpText;
                    break;
                case "MessageSix":
                    texto = Dictionary.AppResources.PaseTwoQuestionSixHelpText;
                    break;
                default:
                    texto = "Power Frail";
                    break;
            }
            await PopupNavigation.Instance.PushAsync(new PopUpPoseInfo(texto));
        }

        public async void NextAction(object sender, EventArgs ea)
        {
            // Only the yes boxes are read, so an unanswered question scores 0, the same as no. For
            // example, yes on questions one and four gives 25 + 36 = 61.
            var scoreOne      = yesCheckOne.Checked.Value   ? 25.0 : 0.0;
            var scoreTwo      = yesCheckTwo.Checked.Value   ? 25.0 : 0.0;
            var scoreThree    = yesCheckThree.Checked.Value ? 30.0 : 0.0;
            var scoreFour     = yesCheckFour.Checked.Value  ? 36.0 : 0.0;
            var scoreFive     = yesCheckFive.Checked.Value  ? 20.0 : 0.0;
            var scoreSix      = yesCheckSix.Checked.Value   ? 35.0 : 0.0;

            App.newTest.PaseTwo = scoreOne + scoreTwo + scoreThree + scoreFour + scoreFive + scoreSix;
            await Navigation.PushAsync(new PaseTestWork());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.newTest.PaseTwo = 0;
            App.newTest.PaseWork = 0;
            // PaseTwo and PaseWork were just zeroed, so the label shows PaseOne alone.
            var result = App.newTest.PaseOne + App.newTest.PaseTwo + App.newTest.PaseWork;
            scoreLabel.Text = result.ToString();
        }
    }
}
