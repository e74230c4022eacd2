/*
 * Lets the user create a new patient or edit an existing one, stored in a local SQLite database
 * file in the user's documents folder. The constructor opens the connection, clears both tables on
 * a first run, creates the tables if needed and fills the weight and height pickers. Each time the
 * page appears with a positive id, GetPatient loads that row into the form and keeps it in the
 * patient field. SaveAction checks the fields, then updates the loaded row or inserts a new one,
 * stores it in App.actualpatient and opens the patient details page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PowerFrail.Views {
    
    
    public partial class PatientEdit : ContentPage {
        
        private SQLite.SQLiteAsyncConnection _conn;
        
        private SQLite.SQLiteConnection db;
        
        private string databasePath;
        
        /// <summary>
        /// Null until GetPatient finds a row or a first save inserts one; SaveAction updates when
        /// it is set and inserts when it is null.
        /// </summary>
        public Tables.PatientClass patient;
        
        /// <summary>
        /// Zero, the default, means a new patient; only values above zero trigger a load and the
        /// edit captions.
        /// </summary>
        public int patientID;

        public PatientEdit(int id=0) {
            patientID = id;
            
            // Inicializar
            this.InitializeComponent();

            // Inicializar conexión BD SQLite
            
            this._conn = DependencyService.Get<Data.ISQLiteDB>().GetConnection();
            this.databasePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PowerFrailSQLite.db3");
            this.db = new SQLite.SQLiteConnection(this.databasePath);
            
            // On a first run, or when the flag was never set, both tables are dropped, which
            // deletes all stored patients and tests; the flag is then set to "NO" and persisted so
            // later launches keep their data.
            if (App.isFirst == "SI" || String.IsNullOrEmpty(App.isFirst)) {
                this.db.DropTable<Tables.PatientClass>();
                this.db.DropTable<Tables.TestClass>();
                
                App.isFirst = "NO";
                Xamarin.Essentials.SecureStorage.SetAsync("isFirst", App.isFirst);
            }
            
            // Creating the tables after the possible drop ensures they exist before any query or
            // insert.
            this.db.CreateTable<Tables.PatientClass>();
            this.db.CreateTable<Tables.TestClass>();

            // Añadir lenguaje
            this.TitleLabel.Text = (patientID > 0) ? Dictionary.AppResources.EditPatientText : Dictionary.AppResources.NewPatientText;
            this.saveBtn.Text = (patientID > 0) ? Dictionary.AppResources.SaveChangesText : Dictionary.AppResources.CreatePatientText;
            
            // Añadir valores
            this.birthdatePicker.Date = DateTime.Now;

            // Item i sits at index i-1, so a weight of w kilograms is index w-1; index 59 shows 60
            // as the default.
            for (int i = 1; i < 150; i++) {
                weightPicker.Items.Add(i.ToString());
            }
            weightPicker.SelectedIndex = 59;

            // Items run from "0.01" to "2.49" metres, so index k means (k+1)/100 m; index 169
            // shows "1.70".
            for (double i = 1; i < 250; i++) {
                heightPicker.Items.Add((i/100).ToString("0.00"));
            }
            heightPicker.SelectedIndex = 169;

            // Eliminar barra de navegación
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Uses a parameterized query on patientID. If no row matches, patient stays null and the
        /// form keeps its defaults, so a later save inserts a new record.
        /// </summary>
        public void GetPatient() {
            try {
                // Obtener información del paciente
                List<Tables.PatientClass> p = this.db.Query<Tables.PatientClass>("SELECT * FROM Patients where Id = ?", patientID);
                if (p.Count > 0) {
                    this.patient = p[0];

                    this.codEntry.Text = patient.PatientCode;
                    this.nameEntry.Text = patient.Name;
                    this.lastnameEntry.Text = patient.LastName;
                    this.sex_one.Checked = (patient.Sex == "Mujer") ? true : false;
                    this.sex_two.Checked = (patient.Sex == "Hombre") ? true : false;
                    this.birthdatePicker.Date = patient.BirthDate;
                    this.weightPicker.SelectedIndex = patient.Weight - 1;
                    // Reverses the picker mapping: a height of 1.75 gives 175, so index 174.
                    this.heightPicker.SelectedIndex = Convert.ToInt32(patient.Height*100) - 1;
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// The checks run in order and only the first failure is shown. The code is optional, but
        /// if given it must be ASCII letters and digits; name and last name are required.
        /// </summary>
        public async void SaveAction(object sender, EventArgs ea) {
            
            // Validar campos
            if (!string.IsNullOrEmpty(codEntry.Text) && !System.Text.RegularExpressions.Regex.IsMatch(codEntry.Text, @"^[a-zA-Z0-9]+$")) {
                await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.AlertCodePatientText, "OK");
            }
            else if (string.IsNullOrEmpty(nameEntry.Text)) {
                await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.AlertNameText, "OK");
            }
            else if (string.IsNullOrEmpty(lastnameEntry.Text)) {
                await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.AlertLastnameText, "OK");
            }
            else {
                // Deshabilitar botón
                saveBtn.IsEnabled = false;

                if (this.patient != null) {
                    // Actualizar registro
                    this.patient.PatientCode = codEntry.Text;
                    this.patient.Name = nameEntry.Text;
                    this.patient.LastName = lastnameEntry.Text;
                    this.patient.BirthDate = birthdatePicker.Date;
                    // Any state other than sex_one checked, including neither box checked, is
                    // saved as "Hombre".
                    this.patient.Sex = (sex_one.Checked == true) ? "Mujer" : "Hombre";
                    this.patient.Height = (heightPicker.SelectedIndex + 1)/100.0;
                    this.patient.Weight = weightPicker.SelectedIndex + 1;

                    // Update returns the number of affected rows, so zero means the row with this
                    // key was not found.
                    if (this.db.Update(this.patient) > 0) {
                        App.actualpatient = this.patient;
                        await Navigation.PushAsync(new PatientDetails());
                    }
                    else {
                        await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.GeneralErrorText, "OK");
                    }
                }
                else {
                    // Crear registro
                    this.patient = new Tables.PatientClass() {
                        PatientCode = codEntry.Text,
                        Name = nameEntry.Text,
                        LastName = lastnameEntry.Text,
                        BirthDate = birthdatePicker.Date,
                        Sex = (sex_one.Checked == true) ? "Mujer" : "Hombre",
                        Height = (heightPicker.SelectedIndex + 1) / 100.0,
                        Weight = weightPicker.SelectedIndex + 1
                    };

                    if (this.db.Insert(this.patient) != -1) {
                        App.actualpatient = this.patient;
                        await Navigation.PushAsync(new PatientDetails());
                    }
                    else {
                        await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.GeneralErrorText, "OK");
                    }
                }
            }

            // Habilitar botón
            saveBtn.IsEnabled = true;
        }

        /// <summary>
        /// The two boxes are kept mutually exclusive by hand; SetMan does the reverse.
        /// </summary>
        public void SetWoman(object sender, EventArgs ea) {
            sex_one.Checked = true;
            sex_two.Checked = false;
        }

        public void SetMan(object sender, EventArgs ea) {
            sex_one.Checked = false;
            sex_two.Checked = true;
        }

        public void HomeAction(object sender, EventArgs ea) {
            // Replaces the root page, which discards the whole navigation stack instead of popping
            // back.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea) {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// This runs on every appearance, so coming back from the details page reloads the stored
        /// values and replaces any unsaved edits.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            // Set here rather than in the constructor so the limit is refreshed to the current
            // time on each appearance, keeping birth dates from being in the future.
            this.birthdatePicker.MaximumDate = DateTime.Now;

            if (patientID > 0) {
                GetPatient();
            }
        }
    }
}
