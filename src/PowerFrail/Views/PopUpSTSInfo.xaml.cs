/*
 * Shows a popup page whose XAML-built content sits over a translucent black backdrop that dims the
 * screen behind.
 */
using PowerFrail.Dictionary;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    public partial class PopUpSTSInfo : PopupPage
    {
        public PopUpSTSInfo()
        {
            InitializeComponent();
            
            // Black at 40% opacity; set after InitializeComponent, so it overrides any XAML
            // background.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}
