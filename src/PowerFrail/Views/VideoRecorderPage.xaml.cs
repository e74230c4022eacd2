/*
 * Runs a camera recording screen with a record button and a stop button that swap places, and an
 * elapsed-time label that counts while recording. A stopwatch times each take, and a 100 ms timer
 * copies its elapsed time into the label. That timer keeps running until the page leaves the app's
 * navigation stack. On appearing, the page retries starting the camera preview every 100 ms until
 * it succeeds. The next action stores the recorded file name on the shared test and passes the
 * frame rate on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoRecorderPage : ContentPage
    {
        public TimeSpan actual;
        public TimeSpan init;
        /// <summary>
        /// Static, so all instances share one stopwatch, and each new page replaces it.
        /// </summary>
        public static Stopwatch sw;
        public VideoRecorderPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer start = new TapGestureRecognizer();
            start.Tapped += Handle_StartRecording;
            recordBtn.GestureRecognizers.Add(start);

            TapGestureRecognizer stop = new TapGestureRecognizer();
            stop.Tapped += Handle_StopRecording;
            stopBtn.GestureRecognizers.Add(stop);

            actual = TimeSpan.Zero;
            init = TimeSpan.Zero;

            sw = new Stopwatch();

            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                // The label shows the seconds component (0 to 59) and hundredths, so 65.432 s
                // displays as "05.43".
                actual = sw.Elapsed;
                timeLabel.Text = string.Format("{0:00}.{1:00}", actual.Seconds, actual.Milliseconds / 10);
                // Returning false ends the timer once the page is popped or the main page is
                // replaced.
                return Application.Current.MainPage.Navigation.NavigationStack.Contains(this);
            });
        }

		protected override void OnAppearing()
		{
            base.OnAppearing();
            DependencyService.Get<Data.IStatusBarStyleManager>().SetDarkTheme();

            // A failed StartPreviewing returns true, so the timer tries again 100 ms later; it
            // stops after a successful start or if preview is already running.
            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 100), () =>
            {
                if (!video.IsPreviewing)
                {
                    try
                    {
                        video.StartPreviewing();
                        actual = init;
                        timeLabel.Text = string.Format("{0:00}.{1:00}", actual.Seconds, actual.Milliseconds / 10);
                        return false;
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                }
                return false;
            });
        }

        void Handle_StartRecording(object sender, EventArgs e)
        {
            // Restart clears the previous take's time before counting again.
            sw.Restart();

            recordBtn.IsVisible = false;
            recordBtn.IsEnabled = false;
            video.StartRecording();

            stopBtn.IsEnabled = true;
            stopBtn.IsVisible = true;

            nextBtn.IsVisible = false;
        }

        void Handle_StopRecording(object sender, EventArgs e)
        {
            sw.Stop();

            stopBtn.IsVisible = false;
            stopBtn.IsEnabled = false;
            video.StopRecording();

            recordBtn.IsEnabled = true;
            recordBtn.IsVisible = true;

            // Once shown, the next button stays visible. Otherwise it appears only when a video
            // file name exists.
            nextBtn.IsVisible = nextBtn.IsVisible || video.VideoFileName != null;
        }

        void Handle_PlayVideo(object sender, EventArgs e)
        {
            video.DoCleanup();
        }

        public async void NextAction(object sender, EventArgs e)
        {
            video.DoCleanup();
            // The file name is read after cleanup and saved on the shared test before moving on.
            App.newTest.Video = video.VideoFileName;
            await Navigation.PushAsync(new VideoTest(video.VideoFrameRate));
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the whole navigation stack with a new root, which also stops this page's
            // label timer.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }
    }
}
