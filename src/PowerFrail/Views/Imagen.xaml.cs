/*
 * Shows a single image from a source string in a popup, which closes itself with animation when
 * its close handler fires.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

namespace PowerFrail.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Imagen : Rg.Plugins.Popup.Pages.PopupPage {
		public Imagen (string source) {
            // Must run first, because it creates imageImg from the XAML.
            InitializeComponent ();
            imageImg.Source = source;
        }
        private async void CloseThis(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
        }
	}
}
