/*
 * A popup over a black background at 40% opacity; its close handler removes the top popup from the
 * popup stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppInfo : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AppInfo()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        async void CloseThis(System.Object sender, System.EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
