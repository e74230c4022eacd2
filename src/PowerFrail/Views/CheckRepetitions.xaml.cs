/*
 * Shows a yes/no popup whose two handlers keep exactly one check set, then either opens the video
 * test or pops the page beneath before closing the popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PowerFrail.Custom;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace PowerFrail.Views
{
    public partial class CheckRepetitions : PopupPage
    {
        /// <summary>
        /// Kept only to pass unchanged into VideoTest.
        /// </summary>
        double framerate;
        public CheckRepetitions(double fr)
        {
            InitializeComponent();
            this.framerate = fr;
            // Black at 0.4 alpha dims the page behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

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
            // An unanswered question counts as no.
            if (yesCheck.Checked == true)
            {
                await Navigation.PushAsync(new VideoTest(this.framerate));
            }
            else
            {
                await Navigation.PopAsync();
            }

            // The popup is closed only after the page navigation finishes.
            await PopupNavigation.Instance.PopAsync(true);

        }

    }
}
