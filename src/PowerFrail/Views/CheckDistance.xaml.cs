/*
 * A yes/no popup whose two checkboxes are kept mutually exclusive. The next action either opens
 * the video test with the stored frame rate, or sets the walk time and value to 10 and opens the
 * start page. It then dismisses itself.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace PowerFrail.Views
{
    public partial class CheckDistance
    {
        /// <summary>
        /// Forwarded to VideoTest only when yes is checked.
        /// </summary>
        double framerate;
        public CheckDistance(double fr)
        {
            InitializeComponent();
            framerate = fr;
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        /// <summary>
        /// Clearing the other box keeps at most one answer checked.
        /// </summary>
        public void SetYes(object sender, EventArgs ea)
        {
            yesCheck.Checked = true;
            noCheck.Checked = false;
        }
        public void SetNo(object sender, EventArgs ea)
        {
            yesCheck.Checked = false;
            noCheck.Checked = true;
        }

        async void CloseThis(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }



        async void NextAction(object sender, EventArgs e)
        {
            // If neither box was ever touched, control falls to the else branch.
            if (yesCheck.Checked == true)
            {
                await Navigation.PushAsync(new VideoTest(framerate));
            }
            else
            {
                App.newTest.WalkTime = 10;
                App.newTest.WalkValue = 10;
                await Navigation.PushAsync(new PaseInicio());
            }
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
