/*
 * Platform hook that switches the status bar between a light and a dark theme.
 */
namespace PowerFrail.Data
{
    public interface IStatusBarStyleManager
    {
        void SetLightTheme();
        void SetDarkTheme();
    }
}
