// Stand-in for Syncfusion's buttons and graphics for Xamarin.Forms (no registry here serves them):
// a button whose CornerRadius is a Thickness, and the gradient brushes and view the pages draw with.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.Graphics
{
    public abstract class SfGradientBrush { }

    public class SfGradientStop
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    [ContentProperty("GradientStops")]
    public class SfLinearGradientBrush : SfGradientBrush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public ObservableCollection<SfGradientStop> GradientStops { get; } = new ObservableCollection<SfGradientStop>();
    }

    public class SfGradientView : View
    {
        public SfGradientBrush BackgroundBrush { get => Get<SfGradientBrush>(); set => Set(value); }
    }
}

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : ContentView, IButtonController
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public Thickness CornerRadius { get => Get<Thickness>(); set => Set(value); }
        public bool HasShadow { get => Get(false); set => Set(value); }
        public Color BorderColor { get => Get(Color.Default); set => Set(value); }
        public Graphics.SfGradientBrush BackgroundGradient { get => Get<Graphics.SfGradientBrush>(); set => Set(value); }
        public event EventHandler Clicked;
        /// <summary>
        /// This stub has no Command property, so a click only raises Clicked. The Syncfusion
        /// SfButton also executes its bound Command on a click.
        /// </summary>
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }
}
