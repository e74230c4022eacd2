/*
 * Runs the walking-speed step of a test kept in App.newTest. On appearing, it clears the walk
 * fields and shows the running total of the other recorded values. NextAction checks the storage,
 * photo, camera and microphone permissions, and requests them if needed. It then lets the user
 * record a video, pick one from the gallery, or type the elapsed time. Recording opens
 * VideoRecorderPage, a picked video opens VideoTest with its path saved, and a typed time becomes
 * a 0 to 10 score before moving on to PaseInicio.
 */
using System;
using PowerFrail.Data;
using PowerFrail.Dictionary;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VelocidadInicio : ContentPage
    {

        public VelocidadInicio()
        {
            InitializeComponent();
            // Hides the navigation bar, so HomeAction and BackAction are the page's own ways to
            // leave it.
            NavigationPage.SetHasNavigationBar(this, false);

        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the whole navigation stack with a new one rooted at Home, so back
            // navigation cannot return into the test pages.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public async void NextAction(object sender, EventArgs ea)
        {
            // path and apath stay empty unless a gallery video is picked, and the check near the
            // end uses path to decide whether to open VideoTest.
            var path = "";
            var apath = "";
            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            var photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var microStatus = await Permissions.CheckStatusAsync<Permissions.Microphone>();


            // If any one of the four permissions is not granted, all four are requested again, and
            // the later checks use the statuses those requests return.
            if (storageStatus != PermissionStatus.Granted || 
                photoStatus != PermissionStatus.Granted || 
                cameraStatus != PermissionStatus.Granted || 
                microStatus != PermissionStatus.Granted)
            {
                storageStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
                photoStatus = await Permissions.RequestAsync<Permissions.Photos>();
                cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                microStatus = await Permissions.RequestAsync<Permissions.Microphone>();
            }

            if (photoStatus == PermissionStatus.Granted)
            {
                // On Android with major version 13 or higher, the storage status is not needed to
                // continue; photo access alone is enough.
                if (storageStatus == PermissionStatus.Granted || 
                    DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
                {
                    await CrossMedia.Current.Initialize();

                    // The returned string is compared with the localized option texts, so a cancel
                    // or dismiss matches none of them and reaches the return below.
                    var action = await DisplayActionSheet(AppResources.ChooseOptionText, AppResources.CancelText, null, AppResources.RecordVideoText, AppResources.GalleryVideoText, AppResources.ManualDataText);
                    if (action == AppResources.RecordVideoText)
                    {
                        // Stops with an alert when the device reports no camera or no photo
                        // capture support.
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }

                        if (cameraStatus == PermissionStatus.Granted)
                        {
                            if (microStatus == PermissionStatus.Granted && Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                            {
                                App.newTest.Video = Device.RuntimePlatform == Device.iOS ? apath : path;
                                await Navigation.PushAsync(new VideoRecorderPage());
                                return;
                            }
                        }

                        // Reached when camera permission is missing or the platform condition
                        // above is not met.
                        await Application.Current.MainPage.DisplayAlert(AppResources.AlertText, AppResources.VideoPermissionsText, "OK");
                    }
                    else if (action == AppResources.GalleryVideoText)
                    {
                        var file = await CrossMedia.Current.PickVideoAsync();
                        if (file == null)
                        {
                            return;
                        }

                        // Both paths are kept, because AlbumPath is the one stored on iOS and Path
                        // is stored on other platforms.
                        apath = file.AlbumPath;
                        path = file.Path;
                    }
                    else if (action == AppResources.ManualDataText)
                    {
                        var answer = await DisplayPromptAsync(AppResources.TimeElapsedTitleText, AppResources.TimeElapsedText, "OK", AppResources.CancelText, "0", -1, Keyboard.Numeric);
                        double score = 0;
                        double seconds = 0;
                        if (!string.IsNullOrEmpty(answer))
                        {
                            // A text that fails to parse leaves seconds at 0, and like a
                            // non-positive or empty answer it then falls back to the 10.0 second
                            // default.
                            double.TryParse(answer, out seconds);
                            if (seconds > 0)
                            {
                                App.newTest.WalkTime = seconds;
                            }
                            else
                            {
                                seconds = 10.0;
                                App.newTest.WalkTime = seconds;
                            }
                        }
                        else
                        {
                            seconds = 10.0;
                            App.newTest.WalkTime = seconds;
                        }

                        // Bands are 0.55 seconds wide, starting at 2.45. For example, 4.0 seconds
                        // is above 3.55 but not above 4.1, so it scores 3. Anything over 7.4
                        // seconds, including the 10.0 default, scores 10.
                        if (seconds <= 2.45)
                        {
                            score = 0;
                        }
                        else if (seconds <= 3)
                        {
                            score = 1;
                        }
                        else if (seconds <= 3.55)
                        {
                            score = 2;
                        }
                        else if (seconds <= 4.1)
                        {
                            score = 3;
                        }
                        else if (seconds <= 4.65)
                        {
                            score = 4;
                        }
                        else if (seconds <= 5.2)
                        {
                            score = 5;
                        }
                        else if (seconds <= 5.75)
                        {
                            score = 6;
                        }
                        else if (seconds <= 6.3)
                        {
                            score = 7;
                        }
                        else if (seconds <= 6.85)
                        {
                            score = 8;
                        }
                        else if (seconds <= 7.4)
                        {
                            score = 9;
                        }
                        else
                        {
                            score = 10;
                        }
                        App.newTest.WalkValue = score;
                        await Navigation.PushAsync(new PaseInicio());
                    }

                    // Only the gallery branch fills path, so the manual branch, which has already
                    // navigated, skips this second push.
                    if (path != "")
                    {
                        App.newTest.Video = Device.RuntimePlatform == Device.iOS ? apath : path;

                        await Navigation.PushAsync(new VideoTest(30));
                    }
                    return;
                }
            }

            await Application.Current.MainPage.DisplayAlert(AppResources.AlertText, AppResources.GalleryPermissionsText, "OK");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears any walk result left from an earlier visit, so coming back to this page
            // starts the step over and the total below leaves it out.
            App.newTest.WalkTime = 0;
            App.newTest.WalkValue = 0;
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();

            // The total before this step; WalkValue was just set to 0, so it adds nothing here.
            var score = App.newTest.IMCValue + App.newTest.BalanceValue + App.newTest.HandGripValue + App.newTest.WalkValue + App.newTest.Pase;

            scoreLabel.Text = $"{score}";
        }
    }
}
