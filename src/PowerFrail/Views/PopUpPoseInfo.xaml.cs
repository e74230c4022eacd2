/*
 * Popup page showing the given text in a label over a dimmed backdrop.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPoseInfo : PopupPage
    {
        public PopUpPoseInfo(string text)
        {
            
            // Must run before textLabel is set, because it creates that label from the XAML.
            InitializeComponent();

            // Black at 40% opacity, so the page behind stays visible but dimmed.
            BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.4);

            textLabel.Text = text;

        }
    }
}
