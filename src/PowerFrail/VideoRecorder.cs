/*
 * Defines the shared-code video recorder view and its camera options, while a platform renderer
 * does the recording. The four public methods only raise request events; nothing here enforces
 * their order, and with no subscribed renderer they do nothing. Results come back as read-only
 * properties: IsPreviewing, VideoFileName and VideoFrameRate. Their setters can be reached only
 * through the explicitly implemented IVideoRecorderController.
 */
using System;
using Xamarin.Forms;

namespace PowerFrail
{
    /// <summary>
    /// Rear is the default of the Camera property.
    /// </summary>
    public enum CameraOptions
    {
        Rear,
        Front
    }

    /// <summary>
    /// Portrait is the default of the Orientation property.
    /// </summary>
    public enum CameraOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// What the platform's renderer sets on a VideoRecorder: the preview's state and the recorded video
    /// </summary>
    public interface IVideoRecorderController
    {
        bool IsPreviewing { get; set; }

        string VideoFileName { get; set; }

        int VideoFrameRate { get; set; }
    }

    /// <summary>
    /// Shows the camera's preview and records a video; the platform's renderer does the recording
    /// </summary>
    public class VideoRecorder : View, IVideoRecorderController
    {
        public event EventHandler StartPreviewingRequested;
        public event EventHandler StartRecordingRequested;
        public event EventHandler StopRecordingRequested;
        public event EventHandler CleanupRequested;

        /// <summary>
        /// Camera and Orientation are plain settable options; the text renderer only shows them in
        /// its status line.
        /// </summary>
        public static readonly BindableProperty CameraProperty =
            BindableProperty.Create(nameof(Camera), typeof(CameraOptions), typeof(VideoRecorder), CameraOptions.Rear);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(CameraOrientation), typeof(VideoRecorder), CameraOrientation.Portrait);

        /// <summary>
        /// The keys of read-only properties stay private, so pages can read these values but only
        /// the controller setters can change them.
        /// </summary>
        private static readonly BindablePropertyKey IsPreviewingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsPreviewing), typeof(bool), typeof(VideoRecorder), false);

        public static readonly BindableProperty IsPreviewingProperty = IsPreviewingPropertyKey.BindableProperty;

        /// <summary>
        /// VideoFileName starts as null, meaning nothing has been recorded yet, and it keeps the
        /// last recording's path until another recording stops.
        /// </summary>
        private static readonly BindablePropertyKey VideoFileNamePropertyKey =
            BindableProperty.CreateReadOnly(nameof(VideoFileName), typeof(string), typeof(VideoRecorder), null);

        public static readonly BindableProperty VideoFileNameProperty = VideoFileNamePropertyKey.BindableProperty;

        /// <summary>
        /// The frame rate stays 0 until a recording stops.
        /// </summary>
        private static readonly BindablePropertyKey VideoFrameRatePropertyKey =
            BindableProperty.CreateReadOnly(nameof(VideoFrameRate), typeof(int), typeof(VideoRecorder), 0);

        public static readonly BindableProperty VideoFrameRateProperty = VideoFrameRatePropertyKey.BindableProperty;

        public CameraOptions Camera
        {
            get { return (CameraOptions)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        public CameraOrientation Orientation
        {
            get { return (CameraOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool IsPreviewing
        {
            get { return (bool)GetValue(IsPreviewingProperty); }
        }

        /// <summary>
        /// The explicit implementation hides the setter from pages that hold a VideoRecorder.
        /// </summary>
        bool IVideoRecorderController.IsPreviewing
        {
            get { return IsPreviewing; }
            set { SetValue(IsPreviewingPropertyKey, value); }
        }

        /// <summary>
        /// The last recorded video's file, or null
        /// </summary>
        public string VideoFileName
        {
            get { return (string)GetValue(VideoFileNameProperty); }
        }

        string IVideoRecorderController.VideoFileName
        {
            get { return VideoFileName; }
            set { SetValue(VideoFileNamePropertyKey, value); }
        }

        /// <summary>
        /// Frames per second of the last recorded video
        /// </summary>
        public int VideoFrameRate
        {
            get { return (int)GetValue(VideoFrameRateProperty); }
        }

        int IVideoRecorderController.VideoFrameRate
        {
            get { return VideoFrameRate; }
            set { SetValue(VideoFrameRatePropertyKey, value); }
        }

        /// <summary>
        /// A recording does not need a preview first; in the text renderer, starting a recording
        /// also turns the preview on.
        /// </summary>
        public void StartPreviewing()
        {
            StartPreviewingRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no renderer attached, the event has no subscriber and this call does nothing.
        /// </summary>
        public void StartRecording()
        {
            StartRecordingRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops the recording; VideoFileName and VideoFrameRate then tell the recorded video
        /// </summary>
        public void StopRecording()
        {
            StopRecordingRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lets the camera go (the recorded video stays)
        /// </summary>
        public void DoCleanup()
        {
            CleanupRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
