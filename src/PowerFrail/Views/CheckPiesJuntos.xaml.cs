/*
 * Popup page that shows the elapsed time, lets the user pick yes or no, and on continue records
 * BalancePiesJuntos in App.newTest and pushes the next page. SetYes and SetNo keep the two checks
 * mutually exclusive, and NextAction reads only yesCheck before closing the popup.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;

namespace PowerFrail.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckPiesJuntos : Rg.Plugins.Popup.Pages.PopupPage
	{
        TimeSpan actual;
        public CheckPiesJuntos(TimeSpan act)
		{
			InitializeComponent ();
            this.BackgroundColor = new Color(0, 0, 0, 0.4);            
            this.actual = act;
            // Shows the Seconds component and hundredths, so 12.345 s gives "12.34 s" because 345
            // / 10 = 34.
            this.timeLabel.Text = Dictionary.AppResources.TimeElapsedText + 
                string.Format("{0:00}.{1:00}", this.actual.Seconds, this.actual.Milliseconds / 10) + " s";
        }

        public void SetYes(object sender, EventArgs ea)
        {
            this.yesCheck.Checked = true;
            this.noCheck.Checked = false;
        }
        public void SetNo(object sender, EventArgs ea)
        {
            this.yesCheck.Checked = false;
            this.noCheck.Checked = true;
        }
        private async void CloseThis(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
        private async void NextAction(object sender, EventArgs e)
        {
            // If neither box was checked, control falls to the else branch and scores 1, the same
            // as an explicit no.
            if(this.yesCheck.Checked == true)
            {
                App.newTest.BalancePiesJuntos = 10;
                // A positive BalanceSemiTandem skips the EquilibrioSemiTandem page.
                if (App.newTest.BalanceSemiTandem > 0)
                {
                    await this.Navigation.PushAsync(new FuerzaManualInicio());
                }
                else
                {
                    await this.Navigation.PushAsync(new EquilibrioSemiTandem());
                }                
            }
            else
            {
                App.newTest.BalancePiesJuntos = 1;
                await this.Navigation.PushAsync(new FuerzaManualInicio());
            }
            // The popup is removed only after the next page has been pushed.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
