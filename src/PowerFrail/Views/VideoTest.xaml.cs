/*
 * Lets the user step through a recorded video frame by frame, mark two positions and turn the time
 * between them into results stored on the shared App.newTest object. Button visibility enforces
 * the order: Reiniciar shows only the first marker button, SetInicio then SetFinal reveal the next
 * controls and the elapsed time, and DeletePosiciones returns to the first step after
 * confirmation. Resultados then branches on App.newTest.Type, either saving ChairTime and opening
 * a popup, or saving WalkTime with a 0–10 WalkValue, or keeping the time in OldWalkTime so the
 * test can be repeated.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PowerFrail.Data;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoTest : ContentPage
    {
        /// <summary>
        /// Step size in whole milliseconds for the frame buttons, e.g. fr = 30 gives 1000/30 =
        /// 33.33, truncated to 33.
        /// </summary>
        private int frameDuration;
        /// <summary>
        /// Marked positions in seconds, set by SetInicio and SetFinal; Reiniciar hides the buttons
        /// but leaves these values unchanged.
        /// </summary>
        private double inicio;
        private double final;

        public VideoTest(double fr = 30.0)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Truncation makes a step slightly shorter than a real frame (33 ms rather than 33.33
            // ms at 30 fps).
            frameDuration = (int)Math.Truncate(1000.0 / fr);
            Reiniciar();
            // The video source is set only when a non-blank file path is stored; otherwise the
            // player keeps whatever source the XAML gives it.
            if (!string.IsNullOrWhiteSpace(App.newTest.Video))
            {
                videoPlayer.Source = new FileVideoSource { File = App.newTest.Video };
            }
        }

        public void Reiniciar()
        {
            deleteBtn.IsVisible = false;
            resultadosBtn.IsVisible = false;
            finalBtn.IsVisible = false;
            inicioBtn.IsVisible = true;
            timeSL.IsVisible = false;
            helpLabel.Text = Dictionary.AppResources.StartingPointHelpText;
        }

        void OnPlayPauseButtonClicked(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Pause();
            }
            else if (videoPlayer.Status == VideoStatus.Paused)
            {
                videoPlayer.Play();
            }
        }

        void PreviousClicked(object sender, EventArgs e)
        {
            // Clamps at zero so stepping back never produces a negative position, e.g. 20 ms goes
            // to 0 rather than -13.
            if (videoPlayer.Position.TotalMilliseconds >= frameDuration)
            {
                videoPlayer.Position = TimeSpan.FromMilliseconds(videoPlayer.Position.TotalMilliseconds - frameDuration);
            }
            else
            {
                videoPlayer.Position = TimeSpan.Zero;
            }
        }

        void NextClicked(object sender, EventArgs e)
        {
            var max = videoPlayer.Duration.TotalMilliseconds;
            // Clamps at the end of the video; if Duration is still zero, max - frameDuration is
            // negative and the position is set to 0.
            if (videoPlayer.Position.TotalMilliseconds <= max - frameDuration)
            {
                videoPlayer.Position = TimeSpan.FromMilliseconds(videoPlayer.Position.TotalMilliseconds + frameDuration);
            }
            else
            {
                videoPlayer.Position = TimeSpan.FromMilliseconds(max);
            }
        }

        public void SetInicio(object sender, EventArgs ea)
        {
            // Milliseconds are converted to seconds so the difference shown and stored later is in
            // seconds.
            inicio = videoPlayer.Position.TotalMilliseconds / 1000.0;
            deleteBtn.IsVisible = true;
            resultadosBtn.IsVisible = false;
            finalBtn.IsVisible = true;
            inicioBtn.IsVisible = false;
            helpLabel.Text = Dictionary.AppResources.EndingPointHelpText;
        }

        public void SetFinal(object sender, EventArgs ea)
        {
            final = videoPlayer.Position.TotalMilliseconds / 1000.0;
            deleteBtn.IsVisible = true;
            resultadosBtn.IsVisible = true;
            finalBtn.IsVisible = false;
            inicioBtn.IsVisible = false;
            helpLabel.Text = "";

            // Can be zero or negative if the end was marked at or before the start; Resultados
            // rejects such values. Example: 4.2 - 1.745 = 2.455, shown as "2.46 s".
            double result = final - inicio;
            timeSL.IsVisible = true;
            timeLabel.Text = string.Format("{0:0.00}", result) + " s";
        }

        public async void DeletePosiciones(object sender, EventArgs ea)
        {
            // DisplayAlert returns true only when the "Si" button is pressed.
            bool respuesta = await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.AskRestartText, "Si", "No");
            if (respuesta)
            {
                Reiniciar();
            }
        }

        public async void Resultados(object sender, EventArgs ea)
        {
            double tiempo = final - inicio;

            // Catches markers placed in the wrong order or on the same position before anything is
            // stored.
            if (tiempo <= 0)
            {
                await Application.Current.MainPage.DisplayAlert(Dictionary.AppResources.AlertText, Dictionary.AppResources.ZeroTimeText, "OK");
            }
            else if (App.newTest.Type == "STS")
            {
                App.newTest.ChairTime = tiempo;
                await PopupNavigation.Instance.PushAsync(new AskRepetitions_STS());
            }
            else
            {
                if (App.newTest.OldWalkTime > 0)
                {
                    // On a repeated test the smaller of the two times is kept, and OldWalkTime is
                    // cleared so the next run starts fresh.
                    tiempo = tiempo < App.newTest.OldWalkTime ? tiempo : App.newTest.OldWalkTime;

                    App.newTest.WalkTime = tiempo;
                    App.newTest.OldWalkTime = 0;

                    // Bands are 0.55 s wide starting at 2.45 s, so 3.2 s falls in the third band
                    // and scores 2, and anything above 7.4 s scores 10.
                    if (tiempo <= 2.45)
                        App.newTest.WalkValue = 0;
                    else if (tiempo <= 3.0)
                        App.newTest.WalkValue = 1;
                    else if (tiempo <= 3.55)
                        App.newTest.WalkValue = 2;
                    else if (tiempo <= 4.1)
                        App.newTest.WalkValue = 3;
                    else if (tiempo <= 4.65)
                        App.newTest.WalkValue = 4;
                    else if (tiempo <= 5.2)
                        App.newTest.WalkValue = 5;
                    else if (tiempo <= 5.75)
                        App.newTest.WalkValue = 6;
                    else if (tiempo <= 6.3)
                        App.newTest.WalkValue = 7;
                    else if (tiempo <= 6.85)
                        App.newTest.WalkValue = 8;
                    else if (tiempo <= 7.4)
                        App.newTest.WalkValue = 9;
                    else
                        App.newTest.WalkValue = 10;
                    await Navigation.PushAsync(new PaseInicio());
                }
                else
                {
                    // The returned string is the chosen button's text; Cancel or dismissing the
                    // sheet matches neither option, so nothing happens.
                    string respuesta = await DisplayActionSheet(Dictionary.AppResources.ChooseOptionText, Dictionary.AppResources.CancelText, null, Dictionary.AppResources.ContinueText, Dictionary.AppResources.RepeatTestText);

                    if (respuesta == Dictionary.AppResources.ContinueText)
                    {
                        App.newTest.WalkTime = tiempo;

                        // This table starts one band lower (1.9 s), so the same time scores one
                        // point more than in the repeat branch: 3.2 s scores 3 here, up to the cap
                        // of 10.
                        if (tiempo <= 1.9)
                            App.newTest.WalkValue = 0;
                        else if (tiempo <= 2.45)
                            App.newTest.WalkValue = 1;
                        else if (tiempo <= 3.0)
                            App.newTest.WalkValue = 2;
                        else if (tiempo <= 3.55)
                            App.newTest.WalkValue = 3;
                        else if (tiempo <= 4.1)
                            App.newTest.WalkValue = 4;
                        else if (tiempo <= 4.65)
                            App.newTest.WalkValue = 5;
                        else if (tiempo <= 5.2)
                            App.newTest.WalkValue = 6;
                        else if (tiempo <= 5.75)
                            App.newTest.WalkValue = 7;
                        else if (tiempo <= 6.3)
                            App.newTest.WalkValue = 8;
                        else if (tiempo <= 6.85)
                            App.newTest.WalkValue = 9;
                        else
                            App.newTest.WalkValue = 10;
                        await Navigation.PushAsync(new PaseInicio());
                    }
                    else if (respuesta == Dictionary.AppResources.RepeatTestText)
                    {
                        // Keeping the time and popping the page lets the test be recorded again;
                        // the next call with OldWalkTime above zero takes the branch above.
                        App.newTest.OldWalkTime = tiempo;
                        await Navigation.PopAsync();
                    }
                }
            }
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Replacing MainPage discards the whole navigation stack instead of popping pages.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();

            // Stored walk results are cleared every time the page appears, including on return
            // from later pages, so they must be recomputed through Resultados.
            App.newTest.WalkTime = 0;
            App.newTest.WalkValue = 0;

            // The results button text depends on whether Resultados will open the popup or move on
            // to the next page.
            if (App.newTest.Type == "STS")
            {
                resultadosBtn.Text = Dictionary.AppResources.ResultsText;
            }
            else
            {
                resultadosBtn.Text = Dictionary.AppResources.NextText;
            }
        }
    }
}
