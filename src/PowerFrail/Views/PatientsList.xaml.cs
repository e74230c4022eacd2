/*
 * Lists the stored patients from a local SQLite file and filters them by name from the search bar.
 * The constructor opens the database and, on a first run, drops and recreates the patient and test
 * tables. OnAppearing reloads all_list and filtered_list each time the page shows. SearchOnApp
 * filters from all_list, and tapping a row stores that patient app-wide before the details page
 * opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using PowerFrail.Data;
using PowerFrail.Tables;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientsList : ContentPage
    {
        SQLiteAsyncConnection _conn;
        SQLiteConnection db;
        string databasePath;
        public ObservableCollection<PatientClass> filtered_list { get; set; }
        public List<PatientClass> all_list { get; set; }

        public PatientsList()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Get an absolute path to the database file
            _conn = DependencyService.Get<ISQLiteDB>().GetConnection();
            databasePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PowerFrailSQLite.db3");
            db = new SQLite.SQLiteConnection(databasePath, true);
            // When isFirst is "SI" or unset, both tables are dropped, erasing stored patients and
            // tests. The flag then becomes "NO" and is saved without waiting, so later openings
            // keep the data.
            if (App.isFirst == "SI" || string.IsNullOrEmpty(App.isFirst))
            {
                db.DropTable<PatientClass>();
                db.DropTable<TestClass>();
                App.isFirst = "NO";
                SecureStorage.SetAsync("isFirst", App.isFirst);
            }
            
            // These run after any drop, so both tables exist before GetPatients queries them.
            db.CreateTable<PatientClass>();
            db.CreateTable<TestClass>();
        }

        public void GetPatients()
        {
            all_list = db.Query<PatientClass>("SELECT * FROM Patients");
            filtered_list = new ObservableCollection<PatientClass>(all_list);
            // An empty table hides and disables the list and shows the NoResults label instead.
            if (filtered_list.Count > 0)
            {
                PatientsListView.ItemsSource = filtered_list;
                PatientsListView.IsVisible = true;
                PatientsListView.IsEnabled = true;
                NoResults.IsVisible = false;
            }
            else
            {
                PatientsListView.IsVisible = false;
                PatientsListView.IsEnabled = false;
                NoResults.IsVisible = true;
            }
        }

        private async void OpenTarget(object sender, ItemTappedEventArgs e)
        {
            // The tapped row's selection becomes the app-wide current patient; the cast gives null
            // for any other item type.
            App.actualpatient = PatientsListView.SelectedItem as PowerFrail.Tables.PatientClass;
            await Navigation.PushAsync(new PatientDetails());
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the whole navigation stack with one rooted at Home, unlike BackAction,
            // which pops one page.
            Application.Current.MainPage = new NavigationPage(new Home());
            
        }
        public async void BackAction(object sender, EventArgs ea)
        {
            await (Navigation.PopAsync());
        }

        public void SearchOnApp(object sender, EventArgs ea)
        {
            var query = searchBar.Text;
            if (!string.IsNullOrEmpty(query))
            {
                filtered_list = new ObservableCollection<PatientClass>(all_list);
                // Both sides are lowercased and IgnoreNonSpace drops accents, so the query "jose"
                // matches "José Ruiz".
                var filtered = filtered_list.Where(x =>
                                CultureInfo.InvariantCulture.CompareInfo.IndexOf(x.FullPatient.ToLower(), query.ToLower(), CompareOptions.IgnoreNonSpace) > -1);
                PatientsListView.ItemsSource = filtered;

            }
            else
            {
                // An empty query restores the unfiltered collection; the source is cleared first
                // so the list rebinds.
                PatientsListView.ItemsSource = "";
                PatientsListView.ItemsSource = filtered_list;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            GetPatients();
        }

    }
}
