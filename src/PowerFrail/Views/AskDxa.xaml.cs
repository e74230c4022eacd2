/*
 * Asks whether a DXA measurement exists and, if so, shows its entry together with a ratio derived
 * from it. SetMMR divides the entered value by the square of App.newTest.Height. NextAction copies
 * the value onto the shared App.newTest record, inserts that record through a synchronous SQLite
 * connection to a file in the documents folder, and then opens the results page with the same
 * record.
 */
using System;
using System.IO;
using PowerFrail.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskDxa : ContentPage
    {
        private SQLite.SQLiteAsyncConnection _conn;

        private SQLite.SQLiteConnection db = null;
        private string databasePath;

        public AskDxa()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _conn = DependencyService.Get<ISQLiteDB>().GetConnection();
            // The synchronous connection opens this file path, and NextAction inserts through it.
            databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PowerFrailSQLite.db3");
            db = new SQLite.SQLiteConnection(databasePath);
        }

        public void SetYes(Object sender, EventArgs ea)
        {
            // The two checks are set in opposite states so that only one answer shows as chosen;
            // SetNo mirrors this.
            yesCheck.Checked = true;
            noCheck.Checked = false;
            dxaLabel.IsVisible = true;
            dxaFrame.IsVisible = true;
            mmrLabel.IsVisible = true;
            mmrValueLabel.IsVisible = true;
        }

        public void SetNo(Object sender, EventArgs ea)
        {
            yesCheck.Checked = false;
            noCheck.Checked = true;
            dxaLabel.IsVisible = false;
            dxaFrame.IsVisible = false;
            mmrLabel.IsVisible = false;
            mmrValueLabel.IsVisible = false;
        }

        public void SetMMR(Object sender, TextChangedEventArgs e)
        {
            double dxa;
            if (!String.IsNullOrEmpty(dxaEntry.Text) && Double.TryParse(dxaEntry.Text, out dxa))
            {
                // For example, 18 entered with a height of 1.60 gives 18 / 2.56, shown as "7.03
                // kg/m²". A zero height gives infinity rather than throwing, because this is
                // double division.
                double mmr = dxa / (App.newTest.Height * App.newTest.Height);
                mmrValueLabel.Text = String.Format("{0:0.00}", mmr) + " kg/m²";
            }
            else
            {
                mmrValueLabel.Text = "-";
            }
        }

        public void HomeAction(Object sender, EventArgs ea)
        {
            // Replacing MainPage discards the whole navigation stack instead of popping back.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(Object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public async void NextAction(Object sender, EventArgs ea)
        {
            double dxa;
            // The value is copied only while the "yes" section is visible; otherwise Dxa keeps
            // whatever it already held.
            if(dxaFrame.IsVisible == true && !String.IsNullOrEmpty(dxaEntry.Text) && Double.TryParse(dxaEntry.Text, out dxa))
            {
                App.newTest.Dxa = dxa;
            }

            // The record is inserted whether or not a DXA value was given; a result of -1 shows
            // the alert and leaves the page in place.
            var ret = db.Insert(App.newTest);
            if (ret != -1)
                await Navigation.PushAsync(new ResultadosSTS(App.newTest));
            else
                await Application.Current.MainPage.DisplayAlert("¡Atención!", "Error de conexión al sistema", "OK");
        }
    }
}
