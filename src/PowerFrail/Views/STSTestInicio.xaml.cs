/*
 * Collects weight, height and chair height through pickers before a sit-to-stand test, writes them
 * into the shared App.newTest (and the patient into App.actualpatient), and scores body mass
 * index. Each picker maps an index to its value by adding one. Weight runs 1–149, height 0.01–2.49
 * m in hundredths, and chair height 1–99. SetIMC fills App.newTest.IMCValue, which OnAppearing
 * resets to 0 each time the page shows. StartAction saves the patient and then branches into
 * recording, gallery, or manual entry. TimeAction and CountAction only store the picker values and
 * open a popup.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using PowerFrail.Data;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class STSTestInicio : ContentPage
    {
        public double imc;

        SQLiteAsyncConnection _conn;
        /// <summary>
        /// Synchronous connection to the same database file, opened in the constructor and used by
        /// StartAction to update the current patient.
        /// </summary>
        SQLiteConnection db;
        string databasePath;

        public STSTestInicio()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _conn = DependencyService.Get<ISQLiteDB>().GetConnection();

            this.databasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(
                   System.Environment.SpecialFolder.MyDocuments),
                   "PowerFrailSQLite.db3");
            db = new SQLite.SQLiteConnection(databasePath);

            for (int i = 1; i < 150; i++)
                weightPicker.Items.Add(i.ToString());
            // The stored weight selects index Weight - 1, so a weight of 70 selects item "70", and
            // SelectedIndex + 1 reads it back.
            weightPicker.SelectedIndex = App.newTest.Weight - 1;

            for (double i = 1; i < 250; i++)
                heightPicker.Items.Add((i / 100).ToString("0.00"));
            // Height in metres is turned back into hundredths to find its item: 1.65 gives 165, so
            // index 164 and item "1.65". Convert.ToInt32 rounds to the nearest integer, so a
            // product such as 164.9999 still gives 165.
            heightPicker.SelectedIndex = Convert.ToInt32(App.newTest.Height * 100) - 1;

            for (int i = 1; i < 100; i++)
                chairPicker.Items.Add(i.ToString());
            // Index 49 preselects item "50".
            chairPicker.SelectedIndex = 49;
        }

        public void HomeAction(object sender, EventArgs ea)
        {
            // Replaces the whole navigation stack with a new Home root instead of popping pages.
            Application.Current.MainPage = new NavigationPage(new Home());
        }

        public async void BackAction(object sender, EventArgs ea)
        {
            await Navigation.PopAsync();
        }

        public void SetIMC(object sender, EventArgs ea)
        {
            // Values come from the selected index, not the item text, so the "0.00" string
            // formatting is never parsed back. With no selection the index is -1, which makes
            // height or weight 0, and the guard below skips the calculation.
            double height = (heightPicker.SelectedIndex + 1) / 100.0;
            double weight = weightPicker.SelectedIndex + 1;
            if (height > 0 && weight > 0)
            {
                // For example, 70 kg and 1.75 m give 70 / 3.0625 = 22.857, shown as "22.86 kg/m²".
                imc = weight / (height * height);
                IMCLabel.Text = Math.Round(imc, 2).ToString() + " kg/m\u00B2";

                double imcValue = 0.0;
                if (imc > 0)
                {
                    // The score grows as the index moves away from the 23–27 band, with each band
                    // 2 wider on both sides, up to 10 outside 5–45. The first band excludes 23
                    // itself, so exactly 23 scores 1. In the example, 22.857 fails the first test
                    // but falls in 21–29, so it scores 1.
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

        public async void InfoAction(object sender, EventArgs ea)
        {
            await PopupNavigation.Instance.PushAsync(new InfoPF(), true);
        }
        
        /// <summary>
        /// Stores the picker values in App.newTest and copies height and weight onto the current
        /// patient. The media flow continues only when the database update reports at least one
        /// changed row.
        /// </summary>
        public async void StartAction(object sender, EventArgs ea)
        {
            App.newTest.Height = Convert.ToDouble(heightPicker.SelectedIndex + 1) / 100;
            App.newTest.Weight = weightPicker.SelectedIndex + 1;
            App.newTest.ChairHeight = chairPicker.SelectedIndex + 1;

            App.actualpatient.Height = App.newTest.Height;
            App.actualpatient.Weight = App.newTest.Weight;

            if (db.Update(App.actualpatient) > 0)
            {
                string path = "";
                string apath = "";

                PermissionStatus storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                PermissionStatus photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
                PermissionStatus cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                PermissionStatus microStatus = await Permissions.CheckStatusAsync<Permissions.Microphone>();
                // If any of the four permissions is missing, all four are requested again, and the
                // statuses returned here drive the checks below.
                if (storageStatus != PermissionStatus.Granted || photoStatus != PermissionStatus.Granted || cameraStatus != PermissionStatus.Granted || microStatus != PermissionStatus.Granted) {
                    storageStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    photoStatus = await Permissions.RequestAsync<Permissions.Photos>();
                    cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                    microStatus = await Permissions.RequestAsync<Permissions.Microphone>();
                }

                if (photoStatus == PermissionStatus.Granted)
                {
                    // On Android 13 and later the storage write permission is not required; photo
                    // access alone is enough.
                    if (storageStatus == PermissionStatus.Granted || (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13))
                    {
                        await CrossMedia.Current.Initialize();

                        var action = await DisplayActionSheet(PowerFrail.Dictionary.AppResources.ChooseOptionText,
                            PowerFrail.Dictionary.AppResources.CancelText, null, PowerFrail.Dictionary.AppResources.RecordVideoText, PowerFrail.Dictionary.AppResources.GalleryVideoText, PowerFrail.Dictionary.AppResources.ManualDataText);

                        if (action == PowerFrail.Dictionary.AppResources.RecordVideoText)
                        {
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await DisplayAlert("No Camera", ":( No camera available.", "OK");
                                return;
                            }

                            // Because && binds tighter than ||, this reads as camera granted AND
                            // (microphone granted on iOS, OR running on Android). On Android the
                            // microphone status is not checked.
                            if (cameraStatus == PermissionStatus.Granted && (microStatus == PermissionStatus.Granted && Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android))
                            {
                                // Path and apath are still empty at this point, so the test's
                                // Video is set to an empty string before the recorder page opens.
                                App.newTest.Video = Device.RuntimePlatform == Device.iOS ? apath : path;
                                await Navigation.PushAsync(new VideoRecorderPage());
                            }
                            else
                                await Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.VideoPermissionsText, "OK");
                        }
                        else if (action == PowerFrail.Dictionary.AppResources.GalleryVideoText)
                        {
                            // Cancelling the picker returns null, which ends the action without
                            // navigating.
                            var file = await CrossMedia.Current.PickVideoAsync();
                            if (file == null)
                                return;
                            apath = file.AlbumPath;
                            path = file.Path;
                        }
                        else if (action == PowerFrail.Dictionary.AppResources.ManualDataText)
                        {
                            await Navigation.PushAsync(new ManualData());
                        }

                        // Only a gallery pick fills path, so cancel, recording and manual data
                        // never reach VideoTest. On iOS the album path is stored; on other
                        // platforms the file path is used.
                        if (path != "")
                        {
                            App.newTest.Video = Device.RuntimePlatform == Device.iOS ? apath : path;
                            await Navigation.PushAsync(new VideoTest(30));
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.GalleryPermissionsText, "OK");
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(PowerFrail.Dictionary.AppResources.AlertText, PowerFrail.Dictionary.AppResources.GalleryPermissionsText, "OK");
                }
            }
        }

        public async void TimeAction(object sender, EventArgs ea)
        {
            App.newTest.Height = Convert.ToDouble(heightPicker.SelectedIndex + 1) / 100;
            App.newTest.Weight = weightPicker.SelectedIndex + 1;
            App.newTest.ChairHeight = chairPicker.SelectedIndex + 1;

            // Unlike StartAction, this saves the values only to App.newTest and does not update
            // the patient in the database.
            await PopupNavigation.Instance.PushAsync(new AskTime(), true);
        }

        public async void CountAction(object sender, EventArgs ea)
        {
            App.newTest.Height = Convert.ToDouble(heightPicker.SelectedIndex + 1) / 100;
            App.newTest.Weight = weightPicker.SelectedIndex + 1;
            App.newTest.ChairHeight = chairPicker.SelectedIndex + 1;

            await PopupNavigation.Instance.PushAsync(new AskToDo(), true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears any earlier score, so IMCValue stays 0 until SetIMC runs again on this visit.
            App.newTest.IMCValue = 0;
            DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
        }
    }
}
