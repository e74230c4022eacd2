/*
 * Collects the work part of a PASE test, adds it to the two earlier partial scores kept on the
 * shared App.newTest object, and shows the total. On confirmation it maps that total to a 0–10
 * band, stamps the date, and inserts the test row through a synchronous SQLite connection before
 * opening the results page. OnAppearing zeroes the work part so the label shows only the earlier
 * parts, and SetYes/SetNo reset the hour entry that NextAction later reads.
 */
using System;
using System.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Media;
using Plugin.Media.Abstractions;

using SQLite;

using PowerFrail.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using Syncfusion.XForms.Buttons;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaseTestWork : ContentPage
    {

        private SQLiteAsyncConnection _conn;
        private SQLiteConnection db = null;
        string databasePath;

        public PaseTestWork()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _conn = DependencyService.Get<ISQLiteDB>().GetConnection();

            databasePath = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                "PowerFrailSQLite.db3");

            // With the second argument true, sqlite-net stores DateTime values such as TestDate as
            // ticks.
            db = new SQLiteConnection(databasePath, true);
        }

        public void HomeAction(Object sender, EventArgs ea){
            // Replaces the whole navigation stack with a new one rooted at Home, whereas
            // BackAction only pops this page.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        async public void BackAction(Object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public void SetYes(Object sender, EventArgs ea){
            yesCheck.Checked = true;
            noCheck.Checked = false;

            hourSL.IsVisible = true;

            // Resetting to "0" discards hours typed before the answer changed.
            hourEntry.Text = "0";
        }
        public void SetNo(Object sender, EventArgs ea)
        {
            yesCheck.Checked = false;
            noCheck.Checked = true;

            hourSL.IsVisible = false;

            // The hidden entry still reads "0", so answering No makes PaseWork 0 in NextAction.
            hourEntry.Text = "0";
        }

        async public void NextAction(Object sender, EventArgs ea)
        {

            double hour = 0;
            double pw = 0;

            // A failed parse leaves hour at 0. For example, "4" hours gives 4 * 3 = 12 points.
            if(double.TryParse(hourEntry.Text, out hour)){
                hour = hour * 3;
            }

            App.newTest.PaseWork = hour;

            pw = App.newTest.PaseOne + App.newTest.PaseTwo + App.newTest.PaseWork;

            await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.TotalPASEScoreText, pw + "", "OK");

            // Choosing No saves nothing and leaves the page open, with PaseWork already updated.
            if(await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.ConfirmResultsText, Dictionary.AppResources.YesText, Dictionary.AppResources.NoText)){
				App.newTest.TestDate = DateTime.Now;

                // The bands are 19.4 points wide going downward. For example, a total of 100 is at
                // least 97, so it gets 5. Exactly 194 gets 1, and anything under 19.4 gets 10.
                if (pw > 194)
                {
                    App.newTest.Pase = 0;
                }
                else if (pw >= 174.6)
                {
                    App.newTest.Pase = 1;
                }
                else if (pw >= 155.2)
                {
                    App.newTest.Pase = 2;
                }
                else if (pw >= 135.8)
                {
                    App.newTest.Pase = 3;
                }
                else if (pw >= 116.4)
                {
                    App.newTest.Pase = 4;
                }
                else if (pw >= 97)
                {
                    App.newTest.Pase = 5;
                }
                else if (pw >= 77.6)
                {
                    App.newTest.Pase = 6;
                }
                else if (pw >= 58.2)
                {
                    App.newTest.Pase = 7;
                }
                else if (pw >= 38.8)
                {
                    App.newTest.Pase = 8;
                }
                else if (pw >= 19.4)
                {
                    App.newTest.Pase = 9;
                }
                else
                {
                    App.newTest.Pase = 10;
                }

                int res = db.Insert(App.newTest);

                // The page moves on to the results only when the insert result is not -1.
                // Otherwise it shows an error and the page stays.
                if (res != -1)
                {
                    await Navigation.PushAsync(new ResultadosFTS(App.newTest));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.GeneralErrorText, "OK");
                }
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Clears any work score from an earlier visit so the displayed total covers only the
            // first two parts.
            App.newTest.PaseWork = 0;

            double pw = App.newTest.PaseOne + App.newTest.PaseTwo + App.newTest.PaseWork;

            scoreLabel.Text = pw + "";
        }
    }
}
