/*
 * Starts the app: it reads the saved language and first-run flag from secure storage, sets the UI
 * culture from the language, and opens Home inside a NavigationPage.
 */
using System;
using System.Globalization;
using System.Threading;
using PowerFrail.Tables;
using PowerFrail.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PowerFrail
{
    public partial class App : Application
    {
        public static TestClass newTest;
        public static PatientClass actualpatient;
        public static string isFirst;
        public static string language;

        public App()
        {
            InitializeComponent();

            // Result blocks the constructor until each stored value has been read.
            language = SecureStorage.GetAsync("language").Result;
            isFirst = SecureStorage.GetAsync("isFirst").Result;
            SetCulture();

            MainPage = new NavigationPage(new Home());
        }

        public static void SetCulture()
        {
            // Any value other than en or pt, including no stored language at all, falls back to
            // es-ES.
            string name = language == "en" ? "en-GB" : language == "pt" ? "pt-PT" : "es-ES";
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
            Dictionary.AppResources.Culture = new CultureInfo(name);
        }
    }
}
