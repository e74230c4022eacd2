/*
 * Shows the results of one sit-to-stand test for App.actualpatient. The constructor fills the
 * labels from the test and the patient, gets absolute power from PMA and derives relative power
 * and BMI from it. When the test has a Dxa value it also derives power per Dxa and Dxa per height
 * squared. Frames are coloured against sex-specific cut-offs, and one of four recommendation texts
 * is chosen from the two low flags. The handlers open other pages and popups, and OnAppearing sets
 * the light status bar.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;

using PowerFrail.Data;
using PowerFrail.Tables;

using PowerFrail.Dictionary;

namespace PowerFrail.Views
{
    public partial class ResultadosSTS : ContentPage
    {
        /// <summary>
        /// LowColor marks a value on the wrong side of its cut-off and GoodColor one within it; the
        /// PMA and PME frames have no cut-off and stay white.
        /// </summary>
        private static readonly Color LowColor = Color.FromHex("#F07960");
        private static readonly Color GoodColor = Color.FromHex("#70AA41");

        private Label testLabel, patientLabel, sexLabel, ageLabel, repetitionsLabel, timeLabel;
        private Label pmrLabel, pmaLabel, imcLabel, pmeLabel, mmrLabel, recommendationsLabel;
        private BoxView pmrFrame, pmaFrame, imcFrame, pmeFrame, mmrFrame;
        private Grid pmeGrid, mmrGrid;
        private SfButton percentileBtn, algorithmBtn;

        private readonly bool isMan;

        public ResultadosSTS(TestClass test)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            testLabel.Text = test.TestName;

            //PATIENT
            PatientClass patient = App.actualpatient;
            // Only the exact string "Hombre" counts as a man; any other value, null included,
            // takes the woman's texts, cut-offs and charts.
            isMan = patient.Sex == "Hombre";
            patientLabel.Text = patient.FullName;
            sexLabel.Text = isMan ? AppResources.ManPatientText : AppResources.WomanPatientText;
            int age = patient.AgeAt(test.TestDate);
            // The singular age text is used only when the age is exactly 1; 0 and 2 both take the
            // plural.
            ageLabel.Text = Convert.ToString(age) + (age != 1 ? AppResources.AgeSeveralText : AppResources.AgeOneText);
            repetitionsLabel.Text = test.ChairRepetitions.ToString();
            timeLabel.Text = String.Format("{0:0.00}", test.ChairTime) + " s";

            //RESULTS
            double pma = PMA(test.Weight, test.Height, test.ChairHeight, test.ChairTime, test.ChairRepetitions);
            double pmr = pma / test.Weight;
            double imc = test.Weight / (test.Height * test.Height);
            // Low means strictly below 2.53 W/kg for a man or 2.01 for a woman; for example, a 75
            // kg man with 180 W gives 2.40 and is low.
            bool pmrLow = pmr < (isMan ? 2.53 : 2.01);

            pmaLabel.Text = String.Format("{0:0.00}", pma) + " W";
            pmaFrame.BackgroundColor = Color.White;
            pmrLabel.Text = String.Format("{0:0.00}", pmr) + " W/kg";
            pmrFrame.BackgroundColor = pmrLow ? LowColor : GoodColor;
            imcLabel.Text = String.Format("{0:0.00}", imc) + " kg/m²";
            // BMI is good from 18.5 up to, but not including, 30; for example, 70 kg at 1.70 m
            // gives 70 / 2.89 = 24.22, which is good.
            imcFrame.BackgroundColor = imc < 18.5 || imc >= 30 ? LowColor : GoodColor;

            // A Dxa of 0 or less is taken as no measure: the PME and MMR rows are hidden and the
            // recommendation rests on PMR alone.
            if (test.Dxa > 0)
            {
                double pme = pma / test.Dxa;
                double mmr = test.Dxa / (test.Height * test.Height);
                // For example, a Dxa of 20 at 1.70 m gives 20 / 2.89 = 6.92, which is low for a
                // man (below 7.0) but good for a woman (5.5 or more).
                bool mmrLow = mmr < (isMan ? 7.0 : 5.5);

                pmeLabel.Text = String.Format("{0:0.00}", pme) + " W/kg";
                pmeFrame.BackgroundColor = Color.White;
                mmrLabel.Text = String.Format("{0:0.00}", mmr) + " kg/m²";
                mmrFrame.BackgroundColor = mmrLow ? LowColor : GoodColor;

                // PMR not low gives recommendation One whatever MMR is; low PMR gives Four when
                // MMR is also low and Three otherwise.
                if (!pmrLow)
                    recommendationsLabel.Text = AppResources.STSRecommendationOneText;
                else
                    recommendationsLabel.Text = mmrLow ? AppResources.STSRecommendationFourText : AppResources.STSRecommendationThreeText;
            }
            else
            {
                pmeGrid.IsVisible = mmrGrid.IsVisible = false;
                recommendationsLabel.Text = pmrLow ? AppResources.STSRecommendationTwoText : AppResources.STSRecommendationOneText;
            }
        }

        /// <summary>
        /// STS absolute muscle power in W (Alcázar et al. 2018): weight kg, height m, chair height cm, time s
        /// </summary>
        public static double PMA(double weight, double height, double chairHeight, double time, int repetitions)
        {
            // A time or repetition count of zero or less gives 0 W instead of dividing by zero, so
            // PMR is then 0 and flagged low.
            if (time <= 0 || repetitions <= 0)
                return 0;
            // The chair height in cm is turned into metres. Worked example: 70 kg, 1.70 m, 43 cm,
            // 12 s, 5 repetitions gives 70·0.9·9.81 = 618.03, times (0.85 − 0.43) = 259.57, over
            // (12 / 5)·0.5 = 1.2, which is about 216.3 W.
            return weight * 0.9 * 9.81 * (height * 0.5 - chairHeight / 100) / ((time / repetitions) * 0.5);
        }

        //Functions
        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the whole navigation stack with a fresh one rooted at Home.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void PatientAction(object sender, EventArgs ea)
        {
            await Navigation.PushAsync(new PatientDetails());
        }

        public async void OpenInfo(object sender, EventArgs ea)
        {
            await PopupNavigation.Instance.PushAsync(new PopUpSTSInfo());
        }

        public async void PercentilAction(object sender, EventArgs ea)
        {
            string sex = isMan ? "hombres" : "mujeres";
            // The chart names follow the patient's sex and come in a fixed order, relative power
            // first and absolute power second.
            List<string> charts = new List<string> { "percentil_pmr_" + sex, "percentil_pma_" + sex };
            await Navigation.PushModalAsync(new PercentileCarousel(charts));
        }

        public async void RecomendacionAction(object sender, EventArgs ea)
        {
            await PopupNavigation.Instance.PushAsync(new Imagen("algoritmo.png"));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the light status bar comes back when the user
            // returns here from a page that set another one.
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
        }
    }
}
