/*
 * Times a semi-tandem balance hold of up to ten seconds and passes the result to the
 * CheckSemiTandem popup. The Start and Stop handlers only drive the shared stopwatch. A 100 ms
 * timer set up in the constructor reads it, switches which button shows, and keeps the time in
 * actual. The popup opens on Stop or once ten seconds pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views {
    public partial class EquilibrioSemiTandem : ContentPage {
        public static Stopwatch sw;

        public TimeSpan actual;

        public EquilibrioSemiTandem() {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            var target = new TimeSpan(0, 0, 0, 10, 0);
            TimeSpan init = TimeSpan.Zero;
            TimeSpan old = TimeSpan.Zero;
            actual = TimeSpan.Zero;
            sw = new Stopwatch();

            Device.StartTimer(TimeSpan.FromMilliseconds(100), () => {
                var elapsed = sw.Elapsed;
                // An unchanged non-zero reading between ticks means the stopwatch was stopped, so
                // the last time is kept and Start returns, its text built from init and so showing
                // 00.00.
                if (old == elapsed && elapsed != init) {
                    actual = elapsed;
                    stopBtn.IsVisible = false;
                    startBtn.IsVisible = true;
                    startBtn.Text = PowerFrail.Dictionary.AppResources.TimeStartText + String.Format("{0:00}.{1:00}", init.Seconds, init.Milliseconds / 10);
                }
                else if (elapsed.TotalMilliseconds > target.TotalMilliseconds) {
                    // Past ten seconds the result is capped at ten, and zeroing the stopwatch
                    // sends later ticks to the idle branch.
                    actual = target;
                    sw.Reset();
                    stopBtn.IsVisible = false;
                    startBtn.IsVisible = true;
                    startBtn.Text = PowerFrail.Dictionary.AppResources.TimeStartText + String.Format("{0:00}.{1:00}", init.Seconds, init.Milliseconds / 10);
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new CheckSemiTandem(actual), true); //Check Time
                }
                else if (elapsed == init) {
                    //Devolver a inicio
                    stopBtn.IsVisible = false;
                    startBtn.IsVisible = true;
                    startBtn.Text = PowerFrail.Dictionary.AppResources.TimeStartText + String.Format("{0:00}.{1:00}", elapsed.Seconds, elapsed.Milliseconds / 10);
                }
                else {
                    actual = elapsed;
                    stopBtn.IsVisible = true;
                    startBtn.IsVisible = false;
                    // For 7.384 s, Seconds is 7 and 384/10 gives 38, so the label ends in 07.38.
                    stopBtn.Text = PowerFrail.Dictionary.AppResources.TimeTakingText + String.Format("{0:00}.{1:00}", elapsed.Seconds, elapsed.Milliseconds / 10);
                }
                old = elapsed;

                // Returning false ends the timer once this page leaves the main navigation stack.
                return Application.Current.MainPage.Navigation.NavigationStack.Contains(this);
            });
        }

        void StartAction(object sender, EventArgs e) {
            // Restart zeroes before starting, so a new attempt never adds to the last one.
            sw.Restart();
        }

        async void StopAction(object sender, EventArgs e) {
            sw.Stop();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new CheckSemiTandem(actual), true); //Check Time
        }

        public void HomeAction(object sender, EventArgs ea) {
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea) {
            await Navigation.PopAsync();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            App.newTest.BalanceSemiTandem = 0;
        }

    }
}
