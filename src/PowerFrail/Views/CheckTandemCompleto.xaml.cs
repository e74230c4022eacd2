/*
 * Shows a translucent popup with the elapsed time of a tandem balance attempt and lets the user
 * pick one of three outcomes. The tap handlers keep exactly one check set. NextAction turns the
 * checked outcome into a score on App.newTest, pushes the next page, then closes the popup.
 */
using System;
using PowerFrail.Dictionary;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class CheckTandemCompleto : Rg.Plugins.Popup.Pages.PopupPage {

        TimeSpan actual;
        
        public CheckTandemCompleto (TimeSpan act) {
            InitializeComponent ();
            this.BackgroundColor = new Xamarin.Forms.Color (0, 0, 0, 0.4);

            actual = act;

            // Minutes are dropped and milliseconds are cut to hundredths, so 12.345 s shows as
            // "12.34 s".
            timeLabel.Text = AppResources.TimeElapsedText + String.Format ("{0:00}.{1:00}", actual.Seconds, actual.Milliseconds / 10) + " s";
        }


        public void SetYes (object sender, EventArgs ea) {

            yesCheck.Checked = true;
            nobutCheck.Checked = false;
            noCheck.Checked = false;
        }
        
        public void SetNo (object sender, EventArgs ea) {

            yesCheck.Checked = false;
            nobutCheck.Checked = false;
            noCheck.Checked = true;
        }
        
        public void SetNoBut (object sender, EventArgs ea) {

            yesCheck.Checked = false;
            nobutCheck.Checked = true;
            noCheck.Checked = false;
        }

        async void CloseThis (object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync (true);
        }

        async void NextAction (object sender, EventArgs e) {

            if (yesCheck.Checked == true) {
                
                // Scores by outcome are yes 10, no-but 4 and no 1.
                App.newTest.BalanceTandemCompleto = 10;
                await this.Navigation.PushAsync (new FuerzaManualInicio ());
            } else if (nobutCheck.Checked == true) {
                
                App.newTest.BalanceTandemCompleto = 4;
                await this.Navigation.PushAsync (new FuerzaManualInicio ());
            } else if (noCheck.Checked == true) {
                
                App.newTest.BalanceTandemCompleto = 1;
                // On "no", a semi-tandem score above zero skips to the grip test; otherwise the
                // semi-tandem test runs next.
                if (App.newTest.BalanceSemiTandem > 0) {
                    await this.Navigation.PushAsync (new FuerzaManualInicio ());
                } else {
                    await this.Navigation.PushAsync (new EquilibrioSemiTandem ());
                }
                
                
            }

            // Runs even when nothing is checked, leaving the score unchanged.
            await PopupNavigation.Instance.PopAsync (true);
        }
        
    }
}
