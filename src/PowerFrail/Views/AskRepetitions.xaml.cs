/*
 * Asks how many chair repetitions were done. The picker offers 1 to 50 with 6 preselected, and the
 * next action saves the choice on App.newTest, pushes AskDxa, then closes the popup.
 */
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskRepetitions : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Constructor
        public AskRepetitions()
        {
            InitializeComponent();

            // Background color to 40% opacity
            BackgroundColor = new Color(0, 0, 0, 0.4);

            // Add 50 options to repetitionsPicker
            for (var i = 0; i < 50; i++)
            {
                // The index is one less than the count it shows, so index 5 shows 6.
                repetitionsPicker.Items.Add((i + 1).ToString());
            }

            // Default selection to 6 repetitions
            repetitionsPicker.SelectedIndex = 5;
        }
        #endregion

        #region Dismiss popup view
        private async void CloseThis(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        // Dismiss and move to the next question
        private async void NextAction(object sender, System.EventArgs e)
        {
            if (repetitionsPicker.SelectedIndex > -1)
            {
                // Adding 1 turns the index back into a count, so index 5 is saved as 6
                // repetitions.
                App.newTest.ChairRepetitions = repetitionsPicker.SelectedIndex + 1;
                await Navigation.PushAsync(new AskDxa());
            }

            // This runs whether or not a value was picked, so with no selection the popup just
            // closes without saving.
            await PopupNavigation.Instance.PopAsync();
        }
        #endregion
    }
}
