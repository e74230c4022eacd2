/*
 * Shows the elapsed semi-tandem time in a popup and lets the user choose yes or no through two
 * check controls. On Next, it writes a score to App.newTest and pushes a follow-up page chosen
 * from other balance results already stored, then closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using PowerFrail.Dictionary;
using System;

namespace PowerFrail.Views
{
    public partial class CheckSemiTandem : PopupPage
    {
        private TimeSpan actual;

        public CheckSemiTandem(TimeSpan act)
        {
            InitializeComponent();

            BackgroundColor = new Color(0, 0, 0, 0.4);
            actual = act;
            // Seconds is only the seconds component, and hundredths come from Milliseconds/10; for
            // example, 12,345 ms shows as 12.34 s.
            timeLabel.Text = AppResources.TimeElapsedText + String.Format("{0:00}.{1:00}", actual.Seconds, actual.Milliseconds/10) + " s";
        }

        /// <summary>
        /// SetYes and SetNo each clear the other check, so the two choices stay mutually exclusive.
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
            // Anything but yes being checked, including neither, takes the else branch and scores
            // 1.
            if (yesCheck.Checked == true)
            {
                App.newTest.BalanceSemiTandem = 10;

                if (App.newTest.BalanceTandemCompleto > 0.0)
                    await Navigation.PushAsync(new FuerzaManualInicio());
                else
                    await Navigation.PushAsync(new EquilibrioTandemCompleto());
            }
            else
            {
                App.newTest.BalanceSemiTandem = 1;

                if (App.newTest.BalancePiesJuntos > 0.0)
                    await Navigation.PushAsync(new FuerzaManualInicio());
                else
                    await Navigation.PushAsync(new EquilibrioPiesJuntos());
            }

            // The popup is popped only after the next page has been pushed.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
