/*
 * Shows a popup that asks how many chair-stand repetitions were done and stores the count on the
 * shared App.newTest. After a first attempt, the user can view results or repeat the test.
 * Repeating copies the count and time into the Old fields and returns to the previous page. After
 * a second attempt, the code keeps whichever attempt has the higher repetitions-per-time ratio and
 * then opens AskDxa.
 */
using PowerFrail.Dictionary;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskRepetitions_STS : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AskRepetitions_STS()
        {
            InitializeComponent();

            // Translucent black backdrop so the page beneath stays visible.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            // Each item's text equals its index, so SelectedIndex doubles as the repetition count,
            // from 0 to 49, with 5 preselected.
            for (int i = 0; i < 50; i++)
            {
                repetitionsPicker.Items.Add(i.ToString());
            }
            repetitionsPicker.SelectedIndex = 5;
        }

        async void CloseThis(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
        async void NextAction(object sender, EventArgs e)
        {
            if (repetitionsPicker.SelectedIndex > -1)
            {
                App.newTest.ChairRepetitions = repetitionsPicker.SelectedIndex;
                // Old values above zero mark a second attempt, since a first attempt leaves them
                // at 0.
                if (App.newTest.OldChairRepetitions > 0 && App.newTest.OldChairTime > 0)
                {
                    decimal oldPG = decimal.Round((decimal)(App.newTest.OldChairRepetitions/ App.newTest.OldChairTime), 2);
                    decimal currentPG = decimal.Round((decimal)(App.newTest.ChairRepetitions / App.newTest.ChairTime), 2);
                    App.newTest.TestDate = DateTime.Now;
                    // For example, old 20 repetitions in time 10 against new 10 in time 10 gives 2
                    // > 1, so the old pair replaces the new one and the Old fields are cleared.
                    if (oldPG > currentPG) { // If old PG is higher, we keep older test and go to next test
                        App.newTest.ChairRepetitions = App.newTest.OldChairRepetitions;
                        App.newTest.OldChairRepetitions = 0;
                        App.newTest.ChairTime = App.newTest.OldChairTime;
                        App.newTest.OldChairTime = 0;
                    }
                    await Navigation.PushAsync(new AskDxa());
                }
                else
                {
                    // Cancel or dismissal matches neither option, so the test is left unchanged
                    // and only the popup closes.
                    var result = await DisplayActionSheet(AppResources.ChooseOptionText, AppResources.CancelText, null, AppResources.ViewResultsText, AppResources.RepeatTestText);
                    if (result == AppResources.ViewResultsText)
                    {
                        App.newTest.TestDate = DateTime.Now;
                        await Navigation.PushAsync(new AskDxa());
                    }
                    else if (result == AppResources.RepeatTestText)
                    {
                        App.newTest.OldChairRepetitions = App.newTest.ChairRepetitions;
                        App.newTest.OldChairTime = App.newTest.ChairTime;
                        App.newTest.ChairRepetitions = 0;
                        App.newTest.ChairTime = 0;
                        await Navigation.PopAsync();
                    }
                }
            }
            // Runs on every path, including when nothing is selected, so the popup always closes.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
