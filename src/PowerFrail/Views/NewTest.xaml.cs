/*
 * Starts a new test for one patient: each test button stores a fresh TestClass in the shared
 * static App.newTest, filled with the patient's id, height and weight, the current time and a type
 * code, then pushes that test's start page. Home replaces the whole navigation stack, while Back
 * pops only this page.
 */
using PowerFrail.Dictionary;
using PowerFrail.Tables;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTest : ContentPage
    {
        /// <summary>
        /// Set by the constructor and read by both test handlers, so a null patient throws only
        /// when a test button is clicked.
        /// </summary>
        public PatientClass patient;
        public NewTest(PatientClass ipatient)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            patient = ipatient;
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Swapping MainPage discards the existing stack rather than popping back through it.
            App.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public async void NewPFTest(object sender, EventArgs ea)
        {
            // App.newTest is assigned before the push, so the record already exists when the start
            // page is created.
            App.newTest = new TestClass { PatientId = patient.Id, Type = "STS", TestDate = DateTime.Now, Height = patient.Height, Weight = patient.Weight };
            await Navigation.PushAsync(new STSTestInicio());
        }

        public async void NewFTSTest(object sender, EventArgs ea)
        {
            App.newTest = new TestClass { PatientId = patient.Id, Type = "FTS", TestDate = DateTime.Now, Height = patient.Height, Weight = patient.Weight };
            await Navigation.PushAsync(new FTSTestInicio());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
