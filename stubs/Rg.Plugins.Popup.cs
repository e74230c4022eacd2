// Stand-in for Rg.Plugins.Popup (no registry here serves it): popup pages and their navigation,
// shown by the text-shell platform above the current page.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation { }

    public class ScaleAnimation : IPopupAnimation { }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { None, Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public Animations.IPopupAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get => Get(true); set => Set(value); }

        /// <summary>A tap outside the popup; true closes it.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;
        internal bool SendBackgroundClick() => OnBackgroundClicked();
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new Popups();

        sealed class Popups : IPopupNavigation
        {
            public IReadOnlyList<PopupPage> PopupStack => FormsApplication.Current.Popups;

            /// <summary>
            /// The animate argument is ignored and the task is already complete, whereas the real
            /// library animates the page in.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                FormsApplication.Current.PushPopup(page);
                return Task.CompletedTask;
            }

            /// <summary>
            /// With no popup open this stub does nothing, whereas the real library throws.
            /// </summary>
            public Task PopAsync(bool animate = true)
            {
                var top = PopupStack.LastOrDefault();
                if (top != null)
                    FormsApplication.Current.RemovePopup(top);
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            Services.PopupNavigation.Instance.PushAsync(page, animate);
    }
}
