/*
 * Times a ten-second balance hold with a shared stopwatch and shows the result in a popup.
 * StartAction restarts the stopwatch. A 100 ms repeating callback reads the elapsed time and
 * stores it in actual. It also switches between a start button and a stop button showing the
 * running time. The result popup opens either when StopAction stops the clock or when the callback
 * sees more than ten seconds pass.
 */
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{ 
    [XamlFilePath("Views/EquilibrioPiesJuntos.xaml")]
    public partial class EquilibrioPiesJuntos : ContentPage
    {
        /// <summary>
        /// Static, so the polling callback and the button handlers drive one clock; each new page
        /// instance replaces it.
        /// </summary>
        public static Stopwatch sw;
        /// <summary>
        /// Last measured duration, clamped to the 10 s target, that is handed to the
        /// CheckPiesJuntos popup.
        /// </summary>
        public TimeSpan actual;

        public EquilibrioPiesJuntos()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            TimeSpan target = new TimeSpan(0, 0, 0, 10, 0);
            TimeSpan init = TimeSpan.Zero;
            // Elapsed value from the previous tick; two equal nonzero readings in a row mean the
            // stopwatch has been stopped.
            TimeSpan old = TimeSpan.Zero;
            actual = TimeSpan.Zero;

            sw = new Stopwatch();

            //Tarea programada
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                TimeSpan actualTime = sw.Elapsed;

                if (old == actualTime && actualTime != init)
                {
                    actual = actualTime;
                    stopBtn.IsVisible = false;
                    startBtn.IsVisible = true;
                    startBtn.Text = Dictionary.AppResources.TimeStartText + string.Format("{0:00}.{1:00}", init.Seconds, init.Milliseconds / 10);
                }
                else if (actualTime.TotalMilliseconds > target.TotalMilliseconds)
                {
                    // Past 10 s the result is clamped and the stopwatch reset to zero, so the next
                    // tick falls into the idle branch instead of pushing the popup again.
                    actual = target;
                    sw.Reset();
                    stopBtn.IsVisible = false;
                    startBtn.IsVisible = true;
                    startBtn.Text = Dictionary.AppResources.TimeStartText + string.Format("{0:00}.{1:00}", init.Seconds, init.Milliseconds / 10);

                    PopupNavigation.Instance.PushAsync(new CheckPiesJuntos(actual));
                }
                else if (actualTime == init)
                {
                    stopBtn.IsVisible = false;
                    startBtn.IsVisible = true;
                    startBtn.Text = Dictionary.AppResources.TimeStartText + string.Format("{0:00}.{1:00}", actualTime.Seconds, actualTime.Milliseconds / 10);
                }
                else
                {
                    actual = actualTime;
                    stopBtn.IsVisible = true;
                    startBtn.IsVisible = false;
                    // At 3.456 s, Seconds is 3 and 456 / 10 is 45, shown as 03.45; the 10 s cap
                    // keeps Seconds from wrapping.
                    stopBtn.Text = Dictionary.AppResources.TimeTakingText + string.Format("{0:00}.{1:00}", actualTime.Seconds, actualTime.Milliseconds / 10);
                }

                // The callback repeats only while this page is still on the main navigation stack.
                old = actualTime;
                //Retornar true para continuar con la tarea, en caso contrari return false.
                return Application.Current.MainPage.Navigation.NavigationStack.Contains(this);
            });
        }

        //Iniciar Cronometro
        private void StartAction(object sender, EventArgs e)
        {
            sw.Restart();
        }

        //Detener Cronometro
        private async void StopAction(object sender, EventArgs e)
        {
            sw.Stop();
            // Passes the value stored by the latest tick rather than a fresh sw.Elapsed reading.
            await PopupNavigation.Instance.PushAsync(new CheckPiesJuntos(actual));
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            Application.Current.MainPage = new NavigationPage(new Home());

        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clears this test's stored score each time the page appears.
            App.newTest.BalancePiesJuntos = 0;
        }
    }
}
