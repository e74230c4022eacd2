/*
 * Converts a typed measurement into a 0–10 score and stores it on the shared test before moving to
 * the next page. SetScore, a text-changed handler, picks a band table by the current patient's
 * sex, shows the score in a label and enables the next button only when the text parsed as a
 * number. NextAction reads that label back into App.newTest.HandGripValue.
 */
using System;

using PowerFrail.Dictionary;

using Xamarin.Forms;
using Xamarin.Essentials;
using SQLite;
using Newtonsoft.Json;

namespace PowerFrail.Views
{
	public partial class FuerzaManualTest : ContentPage
	{
		public FuerzaManualTest()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}

		public void HomeAction(System.Object sender, System.EventArgs ea)
		{
			// Replaces the whole navigation stack with a new root instead of popping back.
			Application.Current.MainPage = new NavigationPage(new Home());
		}

		public async void BackAction(System.Object sender, System.EventArgs ea)
		{
			await Navigation.PopAsync();
		}

		public void SetScore(System.Object sender, TextChangedEventArgs ea) {

			var medida = medidaEntry.Text;
			Double val;
			string points = "";
			// Unparseable text leaves points empty, which clears the label and disables the
			// button.
			if (Double.TryParse(medida, out val)) {
				if (App.actualpatient.Sex == "Hombre"){
					// Bands step down by 2.9 from 29; for example, 20.0 is below 20.3 but at least
					// 17.4, giving "4".
					if (val >= 29) {
						points = "0";
					} else if (val >= 26.1) {
						points = "1";
					} else if (val >= 23.2) {
						points = "2";
					} else if (val >= 20.3) {
						points = "3";
					} else if (val >= 17.4) {
						points = "4";
					} else if (val >= 14.5) {
						points = "5";
					} else if (val >= 11.6) {
						points = "6";
					} else if (val >= 8.7) {
						points = "7";
					} else if (val >= 5.8) {
						points = "8";
					} else if (val >= 2.9) {
						points = "9";
					} else {
						points = "10";
					}
				}
				else {
					// Any sex value other than "Hombre" uses this table, whose bands step down by
					// 2.2 from 22.
					if (val >= 22) {
						points = "0";
					} else if (val >= 19.8) {
						points = "1";
					} else if (val >= 17.6) {
						points = "2";
					} else if (val >= 15.4) {
						points = "3";
					} else if (val >= 13.2) {
						points = "4";
					} else if (val >= 11) {
						points = "5";
					} else if (val >= 8.8) {
						points = "6";
					} else if (val >= 6.6) {
						points = "7";
					} else if (val >= 4.4) {
						points = "8";
					} else if (val >= 2.2) {
						points = "9";
					} else {
						points = "10";
					}
				}

			}

			nextBtn.IsEnabled = !(String.IsNullOrEmpty(points));
			scoreLabel.Text = points;

		}

		public async void NextAction(System.Object sender, System.EventArgs ea) {

			if (!String.IsNullOrEmpty(scoreLabel.Text)) {
				// Stores the score from the label, not the raw measurement.
				App.newTest.HandGripValue = Convert.ToDouble(scoreLabel.Text);
				await Navigation.PushAsync(new VelocidadInicio());
			} else {
				await DisplayAlert(AppResources.AlertText, AppResources.AlertManualForceText, "OK");
			}

		}

	}
}
