/*
 * Defines the shared-code video player that pages use, while a platform renderer does the playing.
 * Play and Pause only raise events for the renderer. Pages can only read Status and Duration; they
 * are set through the explicitly implemented IVideoPlayerController, which the renderer uses.
 * Position can be written by both, so setting it seeks, and each change of Position or Duration
 * recomputes TimeToEnd.
 */
using System;
using Xamarin.Forms;

namespace PowerFrail
{
    /// <summary>
    /// NotReady is the default value of Status, so a player reports it until its renderer sets
    /// something else.
    /// </summary>
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }

    /// <summary>
    /// What the platform's renderer sets on a VideoPlayer: its state and its video's length
    /// </summary>
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }

        TimeSpan Duration { get; set; }
    }

    /// <summary>
    /// Plays a video; the platform's renderer does the playing. Setting Position seeks.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        public event EventHandler PlayRequested;
        public event EventHandler PauseRequested;

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer));

        /// <summary>
        /// AutoPlay defaults to true, so a loaded video starts playing unless a page turns it off.
        /// </summary>
        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        public static readonly BindableProperty AreTransportControlsEnabledProperty =
            BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(VideoPlayer), true);

        /// <summary>
        /// The keys of read-only properties stay private, so SetValue with a key, used by the
        /// explicit controller setters, is the only way to change these properties.
        /// </summary>
        private static readonly BindablePropertyKey StatusPropertyKey =
            BindableProperty.CreateReadOnly(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady);

        public static readonly BindableProperty StatusProperty = StatusPropertyKey.BindableProperty;

        /// <summary>
        /// A new Duration recomputes TimeToEnd: Duration 10 s with Position 4 s gives 6 s.
        /// </summary>
        private static readonly BindablePropertyKey DurationPropertyKey =
            BindableProperty.CreateReadOnly(nameof(Duration), typeof(TimeSpan), typeof(VideoPlayer), TimeSpan.Zero,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).SetTimeToEnd());

        public static readonly BindableProperty DurationProperty = DurationPropertyKey.BindableProperty;

        /// <summary>
        /// Nothing is clamped here: Position 12 s with Duration 10 s gives a TimeToEnd of -2 s
        /// until the renderer clamps Position.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(VideoPlayer), TimeSpan.Zero,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).SetTimeToEnd());

        private static readonly BindablePropertyKey TimeToEndPropertyKey =
            BindableProperty.CreateReadOnly(nameof(TimeToEnd), typeof(TimeSpan), typeof(VideoPlayer), TimeSpan.Zero);

        public static readonly BindableProperty TimeToEndProperty = TimeToEndPropertyKey.BindableProperty;

        /// <summary>
        /// A new Source makes the renderer reload and set Position back to zero.
        /// </summary>
        public VideoSource Source
        {
            get { return (VideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool AreTransportControlsEnabled
        {
            get { return (bool)GetValue(AreTransportControlsEnabledProperty); }
            set { SetValue(AreTransportControlsEnabledProperty, value); }
        }

        public VideoStatus Status
        {
            get { return (VideoStatus)GetValue(StatusProperty); }
        }

        /// <summary>
        /// Because the implementation is explicit, only code that holds the object as
        /// IVideoPlayerController can set Status.
        /// </summary>
        VideoStatus IVideoPlayerController.Status
        {
            get { return Status; }
            set { SetValue(StatusPropertyKey, value); }
        }

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
        }

        TimeSpan IVideoPlayerController.Duration
        {
            get { return Duration; }
            set { SetValue(DurationPropertyKey, value); }
        }

        public TimeSpan Position
        {
            get { return (TimeSpan)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public TimeSpan TimeToEnd
        {
            get { return (TimeSpan)GetValue(TimeToEndProperty); }
            private set { SetValue(TimeToEndPropertyKey, value); }
        }

        /// <summary>
        /// When no renderer is subscribed, these requests do nothing.
        /// </summary>
        public void Play()
        {
            PlayRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Pause()
        {
            PauseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void SetTimeToEnd()
        {
            TimeToEnd = Duration - Position;
        }
    }
}
