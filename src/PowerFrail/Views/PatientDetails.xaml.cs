/*
 * Shows one patient's details and their recorded tests, read from a local SQLite file, and opens
 * the edit, new-test, result and home pages. The constructor opens a synchronous connection and
 * creates the TestClass table if needed. OnAppearing then calls SetPatient, which copies
 * App.actualpatient into the labels and queries that patient's tests. Deletion removes the patient
 * row and its tests before replacing the navigation stack with Home.
 */
using PowerFrail.Data;
using PowerFrail.Dictionary;
using PowerFrail.Tables;
using SQLite;
using System;
using System.IO;
using Xamarin.Forms;

namespace PowerFrail.Views
{
    public partial class PatientDetails : ContentPage
    {
        SQLiteAsyncConnection _conn;
        SQLiteConnection db;
        string databasePath;
        public PatientClass patient;
        public PatientDetails()
        {
            InitializeComponent();

            // Obtain an async connection
            _conn = DependencyService.Get<ISQLiteDB>().GetConnection();
            databasePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PowerFrailSQLite.db3");
            db = new SQLiteConnection(databasePath);
            // CreateTable only adds the TestClass table when it is missing, so the tests query in
            // SetPatient works on a new database file.
            db.CreateTable<TestClass>();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        public void SetPatient()
        {
            try
            {
                patient = App.actualpatient;
                codLabel.Text = patient.PatientCode;
                nameLabel.Text = patient.Name;
                lastnameLabel.Text = patient.LastName;
                // Only the stored value "Hombre" shows the man text; any other value shows the
                // woman text.
                sexLabel.Text = patient.Sex == "Hombre" ? AppResources.ManPatientText : AppResources.WomanPatientText;
                int age = patient.AgeAt(DateTime.Now);
                // The suffix follows the age: 1 gives AgeOneText, while 0 or 35 give
                // AgeSeveralText, e.g. "35" plus the plural text.
                ageLabel.Text = Convert.ToString(age) + (age != 1 ? AppResources.AgeSeveralText : AppResources.AgeOneText);

                var tests = db.Query<TestClass>("SELECT * FROM Tests where PatientId = ?", patient.Id);

                // Exactly one of the list and the NoResults label is shown, depending on whether
                // any test rows came back.
                if (tests.Count > 0)
                {
                    TestsListView.ItemsSource = tests;
                    TestsListView.IsVisible = true;
                    TestsListView.IsEnabled = true;
                    NoResults.IsVisible = false;
                }
                else
                {
                    TestsListView.IsVisible = false;
                    TestsListView.IsEnabled = false;
                    NoResults.IsVisible = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void HomeAction(Object sender, EventArgs ea)
        {
            App.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(Object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public async void EditAction(Object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new PatientEdit(patient.Id));
        }

        public async void NewAction(Object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new NewTest(patient));
        }

        async void OpenTarget(object sender, ItemTappedEventArgs e)
        {
            TestClass row = TestsListView.SelectedItem as TestClass;
            // Only Type "STS" opens the STS results page; every other type opens the FTS page.
            if (row.Type == "STS")
                await Navigation.PushAsync(new ResultadosSTS(row));
            else
                await Navigation.PushAsync(new ResultadosFTS(row));
        }

        public async void DeleteAction(Object sender, EventArgs ea)
        {
            var answer = await DisplayAlert(AppResources.AlertText, AppResources.AlertDeletePatientText, AppResources.YesText, AppResources.NoText);
            if (answer)
            {
                deleteBtn.IsEnabled = false;
                db.Delete<PatientClass>(patient.Id);
                // Tests are deleted by PatientId, so none remain pointing at the removed patient.
                db.Execute("DELETE FROM Tests where PatientId = ?", patient.Id);
                deleteBtn.IsEnabled = true;
                // MainPage is replaced rather than popped, so the details page of the deleted
                // patient cannot be returned to.
                App.Current.MainPage = new NavigationPage(new Home());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            // SetPatient runs on every appearance, so labels and tests reload after returning from
            // editing or adding a test.
            if (App.actualpatient != null)
                SetPatient();
        }
    }
}
