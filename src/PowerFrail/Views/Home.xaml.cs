/*
 * Shows the start screen with three language flags and buttons that add a patient, load a patient
 * or open an info popup. The constructor picks flag images from App.language and wires taps only
 * on the two flags not in use. A tapped flag's handler sets the thread UI culture and the resource
 * culture, stores the code in SecureStorage, updates App.language, and replaces the main page with
 * a new Home. That new Home's constructor then redraws the flags and rewires the taps for the new
 * language.
 */
using System;
using System.Globalization;
using System.Threading;
using PowerFrail.Data;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    /// <summary>
    /// Home screen
    /// </summary>
    public partial class Home : ContentPage
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public Home()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            App.SetCulture();

            TapGestureRecognizer enTgr = new TapGestureRecognizer();
            TapGestureRecognizer esTgr = new TapGestureRecognizer();

            // Only the current language's flag gets the selected image. Tapping that flag does
            // nothing because it gets no recognizer. Any value other than pt or en, including es
            // or an unset value, falls into the last branch and shows Spanish as selected.
            if (App.language == "pt")
            {
                esImage.Source = "es_no_seleccionada.png";
                enImage.Source = "en_no_seleccionada.png";
                ptImage.Source = "pt_seleccionada.png";

                enTgr.Tapped += ReloadHomeEn;
                enImage.GestureRecognizers.Add(enTgr);

                esTgr.Tapped += ReloadHomeEs;
                esImage.GestureRecognizers.Add(esTgr);
            }
            else if (App.language == "en")
            {
                esImage.Source = "es_no_seleccionada.png";
                enImage.Source = "en_seleccionada.png";
                ptImage.Source = "pt_no_seleccionada.png";

                // The recognizer names don't follow the flags. Here enTgr goes on the Portuguese
                // flag and reloads in Portuguese.
                enTgr.Tapped += ReloadHomePt;
                ptImage.GestureRecognizers.Add(enTgr);

                esTgr.Tapped += ReloadHomeEs;
                esImage.GestureRecognizers.Add(esTgr);
            }
            else
            {
                esImage.Source = "es_seleccionada.png";
                enImage.Source = "en_no_seleccionada.png";
                ptImage.Source = "pt_no_seleccionada.png";

                enTgr.Tapped += ReloadHomeEn;
                enImage.GestureRecognizers.Add(enTgr);

                // esTgr likewise goes on the Portuguese flag in this branch.
                esTgr.Tapped += ReloadHomePt;
                ptImage.GestureRecognizers.Add(esTgr);
            }
        }

        /// <summary>
        /// Info action click
        /// </summary>
        /// <param name="sender">Info button</param>
        /// <param name="ea">Click event</param>
        public async void InfoAction(object sender, EventArgs ea)
        {
            // AppInfo opens as a popup through the Rg.Plugins.Popup service rather than on this
            // page's navigation stack.
            await PopupNavigation.Instance.PushAsync(new AppInfo());
        }

        /// <summary>
        /// Reload Home view with spanish dictionary
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="ea">Click event</param>
        public async void ReloadHomeEs(object sender, EventArgs ea)
        {
            // The culture is set before the new Home is built, so its resource lookups during
            // InitializeComponent use Spanish. The English and Portuguese handlers follow the same
            // order with their own codes.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
            Dictionary.AppResources.Culture = new CultureInfo("es-ES");
            await SecureStorage.SetAsync("language", "es");
            // App.language must be updated before the new Home is created, because its constructor
            // reads it to choose which flag is shown as selected.
            App.language = "es";
            // The whole navigation stack is replaced with a new NavigationPage rather than pushing
            // a page, so no older page in the previous language stays reachable by going back.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        /// <summary>
        /// Reload Home view with english dictionary
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="ea">Click event</param>
        public async void ReloadHomeEn(object sender, EventArgs ea)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
            Dictionary.AppResources.Culture = new CultureInfo("en-GB");
            await SecureStorage.SetAsync("language", "en");
            App.language = "en";
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        /// <summary>
        /// Reload Home view with portuguess dictionary
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="ea">Click event</param>
        public async void ReloadHomePt(object sender, EventArgs ea)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-PT");
            Dictionary.AppResources.Culture = new CultureInfo("pt-PT");
            await SecureStorage.SetAsync("language", "pt");
            App.language = "pt";
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        /// <summary>
        /// Navigate to PatientEdit to create patient
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="ea">Click event</param>
        public async void AddPatientAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new PatientEdit(0));
        }

        /// <summary>
        /// Navigate to PatientsList to load patient
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="ea">Click event</param>
        public async void LoadPatientAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new PatientsList());
        }

        /// <summary>
        /// Appearing handler
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The status bar style is applied through a platform service each time the page
            // appears, since other pages may have changed it.
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
        }
    }
}
