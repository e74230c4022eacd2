/*
 * Times a balance hold of up to ten seconds. The start and stop buttons drive a stopwatch, while a
 * 100 ms UI timer polls it, shows one button or the other, writes the elapsed time into the button
 * text and stores it in actual. A result popup opens when the user stops the watch, or when the
 * timer sees more than ten seconds pass, in which case the result is capped at ten. Polling
 * continues only while this page stays on the main page's navigation stack.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PowerFrail.Dictionary;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquilibrioTandemCompleto : ContentPage
    {
        /// <summary>
        /// Static, so every instance's polling closure reads whichever stopwatch the most recently
        /// constructed page assigned.
        /// </summary>
        public static Stopwatch sw;
        /// <summary>
        /// Latest elapsed time seen by the polling timer, or the ten-second cap; this is the value
        /// passed to the result popup.
        /// </summary>
        public TimeSpan actual;

        public EquilibrioTandemCompleto()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            var target = new TimeSpan(0,0,0,10,0);
            TimeSpan init = TimeSpan.Zero;
            TimeSpan old = TimeSpan.Zero;
            actual = TimeSpan.Zero;
            sw = new Stopwatch();
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                TimeSpan ts = sw.Elapsed;
                // An elapsed time that is unchanged since the previous tick but not zero means the
                // watch was stopped, so the start button comes back showing the zero init time.
                if (old == ts && ts != init)
                {
                    actual = ts;
                    this.stopBtn.IsVisible = false;
                    this.startBtn.IsVisible = true;
                    this.startBtn.Text = AppResources.TimeStartText +
                                         string.Format("{0:00}.{1:00}", init.Seconds, init.Milliseconds / 10);
                }
                else if (ts.TotalMilliseconds > target.TotalMilliseconds)
                {
                    // Past ten seconds the result is capped at exactly the target and the watch is
                    // reset, so the next tick reads zero and takes the idle branch.
                    actual = target;
                    sw.Reset();
                    this.stopBtn.IsVisible = false;
                    this.startBtn.IsVisible = true;
                    this.startBtn.Text = AppResources.TimeStartText +
                                         string.Format("{0:00}.{1:00}", init.Seconds, init.Milliseconds / 10);
                    PopupNavigation.Instance.PushAsync(new CheckTandemCompleto(actual));
                }
                else if( ts == init)
                {
                    this.stopBtn.IsVisible = false;
                    this.startBtn.IsVisible = true;
                    // Shows seconds and hundredths: for 3.456 s, Seconds is 3 and 456 / 10 is 45,
                    // giving 03.45.
                    this.startBtn.Text = AppResources.TimeStartText +
                                         string.Format("{0:00}.{1:00}", ts.Seconds , ts.Milliseconds / 10);
                }
                else
                {
                    actual = ts;
                    this.stopBtn.IsVisible = true;
                    this.startBtn.IsVisible = false;
                    this.stopBtn.Text = AppResources.TimeTakingText +
                                         string.Format("{0:00}.{1:00}", ts.Seconds, ts.Milliseconds / 10);
                }
                old = ts;
                // Returning false ends the timer once this page is popped or replaced.
                return Application.Current.MainPage.Navigation.NavigationStack.Contains(this);
            });
        }

        private void StartAction(object sender, EventArgs e)
        {
            // Restart zeroes and starts the watch in one call, so a repeat attempt begins from
            // 00.00.
            sw.Restart();
        }

        private async void StopAction(object sender, EventArgs e)
        {
            sw.Stop();
            // actual comes from the most recent timer tick, so it can trail the moment of stopping
            // by up to one 100 ms interval.
            await PopupNavigation.Instance.PushAsync(new CheckTandemCompleto(actual));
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

            // Clears this test's stored result each time the page appears.
            App.newTest.BalanceTandemCompleto = 0;
        }
    }
}
