/*
 * Times the sit-to-stands in one of two modes, chosen by App.newTest.ChairTime when the page is
 * built. With a positive time, the stopwatch stops itself at that time and the AskRepetitions
 * popup asks how many repetitions were done. With zero, the user stops it by hand and the measured
 * time is stored before AskDxa is pushed. A 100 ms timer refreshes the shown time and checks the
 * target, and it stops repeating once the page is closed or leaves the stack.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Diagnostics;
using System.Linq;
using PowerFrail.Dictionary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    /// <summary>
    /// Stopwatch for the sit-to-stands: for the time given in AskTime (then asks the repetitions)
    /// or for the repetitions given in AskToDo (then keeps the measured time)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRecorder : ContentPage
    {
        private readonly Stopwatch sw = new Stopwatch();
        /// <summary>
        /// This is read only once, so the Finish writes to ChairTime do not switch the mode; zero
        /// means repetition mode.
        /// </summary>
        private readonly TimeSpan target;
        /// <summary>
        /// Home and Back set this so the timer ends even before the page has left the stack.
        /// </summary>
        private bool closed;

        public TimeRecorder()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            target = TimeSpan.FromSeconds(App.newTest.ChairTime);
            if (target > TimeSpan.Zero)
            {
                goalTitleLabel.Text = AppResources.TestDurationText;
                goalLabel.Text = App.newTest.ChairTime + " s";
            }
            else
            {
                goalTitleLabel.Text = AppResources.RepetitionNumberText;
                goalLabel.Text = App.newTest.ChairRepetitions.ToString();
            }
            startBtn.Text = AppResources.TimeStartText + "00.00";

            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                if (sw.IsRunning)
                {
                    // The page finishes on the first tick at or past the target, so it may
                    // overshoot by up to about one tick; Finish stores the target in that case.
                    if (target > TimeSpan.Zero && sw.Elapsed >= target)
                        Finish();
                    else
                        stopBtn.Text = AppResources.TimeTakingText + Format(sw.Elapsed);
                }
                // The timer keeps ticking while the page is anywhere in the stack, for example
                // under a pushed AskDxa; returning false ends it.
                return !closed && Application.Current.MainPage.Navigation.NavigationStack.Contains(this);
            });
        }

        private static string Format(TimeSpan time)
        {
            // Whole seconds are truncated and milliseconds give the hundredths; for example,
            // 12.347 s is shown as "12.34".
            return string.Format("{0:00}.{1:00}", (int)time.TotalSeconds, time.Milliseconds / 10);
        }

        private void StartAction(object sender, EventArgs e)
        {
            // Restart clears any earlier run, so a second start counts from zero again.
            sw.Restart();
            stopBtn.Text = AppResources.TimeTakingText + Format(TimeSpan.Zero);
            startBtn.IsVisible = false;
            stopBtn.IsVisible = true;
        }

        private void StopAction(object sender, EventArgs e)
        {
            // A tap that arrives after the timer has already finished does nothing, so Finish does
            // not run twice.
            if (sw.IsRunning)
                Finish();
        }

        // Stops the stopwatch and goes on with the measured time
        private async void Finish()
        {
            sw.Stop();
            TimeSpan measured = sw.Elapsed;
            stopBtn.IsVisible = false;
            startBtn.IsVisible = true;

            if (target > TimeSpan.Zero)
            {
                // Time given: keep it (or the shorter time stopped by hand), then ask the repetitions
                App.newTest.ChairTime = Math.Round((measured < target ? measured : target).TotalSeconds, 2);
                await PopupNavigation.Instance.PushAsync(new AskRepetitions());
            }
            else
            {
                App.newTest.ChairTime = Math.Round(measured.TotalSeconds, 2);
                await Navigation.PushAsync(new AskDxa());
            }
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            closed = true;
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            closed = true;
            await Navigation.PopAsync();
        }
    }
}
