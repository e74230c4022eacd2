using PowerFrail.Data;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;

[assembly: Dependency(typeof(PowerFrail.Shell.StatusBarStyleManager))]
namespace PowerFrail.Shell
{
    /// <summary>
    /// The status bar of the text platform, light or dark
    /// </summary>
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        public void SetLightTheme()
        {
            FormsApplication.Current.StatusBar = "light";
        }

        public void SetDarkTheme()
        {
            FormsApplication.Current.StatusBar = "dark";
        }
    }
}
