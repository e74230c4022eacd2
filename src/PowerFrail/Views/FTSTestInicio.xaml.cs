/*
 * Lets the user pick weight and height, shows the resulting body mass index with a 0–10 score, and
 * saves both measurements. The constructor fills the pickers so that an item's index plus one is
 * the weight in kilograms or the height in centimetres. SetIMC, OnAppearing and NextAction read
 * the values back that way and pass them to SetValue, which stores the score in App.newTest.
 * NextAction also copies the values onto App.actualpatient and updates its database row. It moves
 * to the next page only when that update reports a changed row.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using PowerFrail.Data;
using SQLite;
using System.IO;

namespace PowerFrail.Views
{
    public partial class FTSTestInicio : ContentPage
    {
        /// <summary>
        /// Last computed index in kg/m²; it keeps its old value when SetValue gets a zero height or
        /// weight.
        /// </summary>
        public double imc;

        SQLiteAsyncConnection _conn;
        SQLiteConnection db;
        string databasePath;
        public FTSTestInicio()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _conn = DependencyService.Get<ISQLiteDB>().GetConnection();
            databasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "PowerFrailSQLite.db3");
            db = new SQLiteConnection(databasePath, true);

            // Items run from 1 to 149 kg, so index = weight − 1; a stored weight of 0 gives index
            // −1, which means no selection.
            for (int i = 1; i < 150; i++)
            {
                weightPicker.Items.Add(i.ToString());
            }
            weightPicker.SelectedIndex = App.newTest.Weight - 1;

            // Items run from 0.01 to 2.49 m, so a stored height of 1.70 becomes index 169.
            for (double i = 1; i < 250; i++)
            {
                heightPicker.Items.Add((i / 100).ToString("0.00"));
            }
            heightPicker.SelectedIndex = Convert.ToInt32(App.newTest.Height * 100) - 1;
        }

        public void HomeAction(Object sender, EventArgs ea)
        {
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(Object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }
        
        /// <summary>
        /// Nothing changes when either input is zero, which is what an unselected picker (index −1)
        /// yields.
        /// </summary>
        public void SetValue(double height, double weight)
        {
            if (height > 0 && weight > 0) {
                imc = weight / (height * height);
                IMCLabel.Text = Math.Round(imc, 2).ToString() + " kg/m²";

                double score = 0;
                if (imc > 0)
                {
                    // The score rises by one for each 2 kg/m² band outside 23–27. Example: 80 kg
                    // at 1.70 m gives 80 / 2.89 ≈ 27.68, which misses the first band but falls in
                    // 21–29, so the score is 1. Exactly 23 or 27 also scores 1, because the first
                    // band excludes its ends.
                    if (imc > 23.00 && imc < 27.00)
                    {
                        score = 0;
                    }
                    else if (imc >= 21.00 && imc < 29.00)
                    {
                        score = 1;
                    }
                    else if (imc >= 19.00 && imc < 31.00)
                    {
                        score = 2;
                    }
                    else if (imc >= 17.00 && imc < 33.00)
                    {
                        score = 3;
                    }
                    else if (imc >= 15.00 && imc < 35.00)
                    {
                        score = 4;
                    }
                    else if (imc >= 13.00 && imc < 37.00)
                    {
                        score = 5;
                    }
                    else if (imc >= 11.00 && imc < 39.00)
                    {
                        score = 6;
                    }
                    else if (imc >= 9.00 && imc < 41.00)
                    {
                        score = 7;
                    }
                    else if (imc >= 7.00 && imc < 43.00)
                    {
                        score = 8;
                    }
                    else if (imc >= 5.00 && imc < 45.00)
                    {
                        score = 9;
                    }
                    else
                    {
                        score = 10;
                    }
                }

                App.newTest.IMCValue = score;

                scoreLabel.Text = score.ToString();
            }
        }

        public void SetIMC(Object sender, EventArgs ea)
        {
            var height = (heightPicker.SelectedIndex + 1) / 100.0;
            var weight = Convert.ToDouble(weightPicker.SelectedIndex + 1);
            SetValue(height, weight);
        }

        public async void NextAction(Object sender, EventArgs ea)
        {
            var height = (heightPicker.SelectedIndex + 1) / 100.0;
            var weight = Convert.ToDouble(weightPicker.SelectedIndex + 1);

            SetValue(height, weight);

            App.newTest.Height = height;
            App.newTest.Weight = Convert.ToInt32(weight);
            App.actualpatient.Height = App.newTest.Height;
            App.actualpatient.Weight = App.newTest.Weight;
            // Update returns the number of rows changed; if no row matches the patient, the page
            // stays where it is.
            if(db.Update(App.actualpatient) > 0)
            {
                await Navigation.PushAsync(new EquilibrioPiesJuntos());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recomputes on each appearance so the labels match the pickers after coming back from
            // later pages.
            var height = (heightPicker.SelectedIndex + 1) / 100.0;
            var weight = Convert.ToDouble(weightPicker.SelectedIndex + 1);
            SetValue(height, weight);
        }
    }
}
