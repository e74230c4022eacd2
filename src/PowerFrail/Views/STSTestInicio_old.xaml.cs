/*
 * Collects height, weight and chair height for a sit-to-stand test through three pickers, shows a
 * body mass index computed from the picker selections, and stores a banded score for it on the
 * shared App.newTest object. The constructor seeds the pickers from App.newTest, and the time and
 * count actions write the selections back before opening a popup. OnAppearing resets the stored
 * score to zero each time the page shows, so it stays zero until SetIMC runs again.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

using PowerFrail.Data;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class STSTestInicio_old : ContentPage
    {
        /// <summary>
        /// Holds the last computed index and stays 0 until SetIMC runs.
        /// </summary>
        public double imc = 0;

        public STSTestInicio_old()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Each picker index maps to its value as index + 1, so the items run from "1" to "149"
            // and a Weight of 70 selects index 69.
            for (int i = 1; i < 150; i++)
                weightPicker.Items.Add(i.ToString());

            weightPicker.SelectedIndex = App.newTest.Weight - 1;

            // Items run from "0.01" to "2.49", so a Height of 1.70 gives index 170 - 1 = 169.
            for (double i = 1.00; i < 250; i++)
                heightPicker.Items.Add((i / 100).ToString("0.00"));

            heightPicker.SelectedIndex = Convert.ToInt32(App.newTest.Height * 100) - 1;

            for (int i = 1; i < 100; i++)
                chairPicker.Items.Add(i.ToString());

            // Index 49 preselects the item "50".
            chairPicker.SelectedIndex = 49;
            
        }

        public void HomeAction(object sender, System.EventArgs ea)
        {
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, System.EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public void SetIMC(object sender, System.EventArgs ea)
        {
            // An unselected picker has index -1, which turns into 0 here and is rejected by the
            // guard below.
            double height = (heightPicker.SelectedIndex + 1) / 100d;
            double weight = (weightPicker.SelectedIndex + 1);

            if (height > 0 && weight > 0)
            {
                imc = weight / (height * height);
                IMCLabel.Text = Math.Round(imc, 2) + " kg/m²";

                double imcValue = 0;

                if (imc > 0)
                {
                    // The score rises by one for each 2-unit widening of the band around 23–27.
                    // For example, 70 kg at 1.70 m gives about 24.22, which scores 0; 22 scores 1;
                    // 18 scores 3; below 5 or from 45 upward scores 10.
                    if (imc > 23 && imc < 27)
                        imcValue = 0;
                    else if (imc >= 21 && imc < 29)
                        imcValue = 1;
                    else if (imc >= 19 && imc < 31)
                        imcValue = 2;
                    else if (imc >= 17 && imc < 33)
                        imcValue = 3;
                    else if (imc >= 15 && imc < 35)
                        imcValue = 4;
                    else if (imc >= 13 && imc < 37)
                        imcValue = 5;
                    else if (imc >= 11 && imc < 39)
                        imcValue = 6;
                    else if (imc >= 9 && imc < 41)
                        imcValue = 7;
                    else if (imc >= 7 && imc < 43)
                        imcValue = 8;
                    else if (imc >= 5 && imc < 45)
                        imcValue = 9;
                    else
                        imcValue = 10;
                }

                App.newTest.IMCValue = imcValue;
            }
        }

        public async void InfoAction(object sender, System.EventArgs ea)
        {
            await PopupNavigation.Instance.PushAsync(new InfoPF(), true);
        }

        public async void TimeAction(object sender, System.EventArgs ea)
        {
            // Uses the same index-to-value mapping as the constructor, so reopening the page
            // restores these selections.
            App.newTest.Height = (heightPicker.SelectedIndex + 1) / 100d;
            App.newTest.Weight = weightPicker.SelectedIndex + 1;
            App.newTest.ChairHeight = chairPicker.SelectedIndex + 1;
            
            await PopupNavigation.Instance.PushAsync(new AskTime(), true);
        }
        
        public async void CountAction(object sender, System.EventArgs ea)
        {
            App.newTest.Height = (heightPicker.SelectedIndex + 1) / 100d;
            App.newTest.Weight = weightPicker.SelectedIndex + 1;
            App.newTest.ChairHeight = chairPicker.SelectedIndex + 1;
            
            await PopupNavigation.Instance.PushAsync(new AskToDo(), true);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.newTest.IMCValue = 0.00;

            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
        } 
    }
}
