using System;
using Xamarin.Forms;

namespace PowerFrail
{
    /// <summary>
    /// A slider over a video's length: its Value is Position in seconds, its Maximum Duration in seconds;
    /// moving it sets Position
    /// </summary>
    public class PositionSlider : Slider
    {
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(PositionSlider), TimeSpan.Zero,
                propertyChanged: (bindable, oldValue, newValue) => ((PositionSlider)bindable).OnDurationChanged());

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(PositionSlider), TimeSpan.Zero, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((PositionSlider)bindable).Value = ((TimeSpan)newValue).TotalSeconds);

        public PositionSlider()
        {
            Maximum = 1;
            ValueChanged += (sender, args) =>
            {
                var position = TimeSpan.FromTicks((long)Math.Round(args.NewValue * TimeSpan.TicksPerSecond));
                if (Math.Abs((position - Position).TotalMilliseconds) >= 0.5)
                {
                    Position = position;
                }
            };
        }

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public TimeSpan Position
        {
            get { return (TimeSpan)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private void OnDurationChanged()
        {
            // A slider's range may not be empty: 1 s stands in until the length is known
            double seconds = Duration.TotalSeconds;
            Maximum = seconds > 0 ? seconds : 1;
            Value = Position.TotalSeconds;
        }
    }
}
