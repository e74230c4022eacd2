/*
 * A tappable label that draws a check box symbol before its text. A change to either bindable
 * property redraws the label, and a tap only raises Clicked, which leaves setting Checked to the
 * handler.
 */
using System;
using Xamarin.Forms;

namespace PowerFrail.Custom
{
    /// <summary>
    /// Check box: shows its state beside its text; tapping raises Clicked (the page sets Checked)
    /// </summary>
    public class Checkbox : ContentView
    {
        /// <summary>
        /// Checked is a nullable bool; both false and null draw an empty box.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool?), typeof(Checkbox), false, propertyChanged: Refresh);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Checkbox), string.Empty, propertyChanged: Refresh);

        public event EventHandler Clicked;

        private readonly Label label;

        public bool? Checked
        {
            get { return (bool?)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Checkbox()
        {
            label = new Label { TextColor = Color.FromHex("#007A96"), FontSize = 16, VerticalOptions = LayoutOptions.Center };
            Content = label;

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // The tap does not toggle Checked itself, so a box whose Clicked handler sets nothing
            // never changes.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);

            // The label is drawn once here, because the default values raise no property-changed
            // callback.
            UpdateLabel();
        }

        private static void Refresh(BindableObject bindable, object oldValue, object newValue)
        {
            ((Checkbox)bindable).UpdateLabel();
        }

        private void UpdateLabel()
        {
            label.Text = (Checked == true ? "☑ " : "☐ ") + Text;
        }
    }
}
