/*
 * Records for a VideoRecorder on the text platform through a Camera object. It reacts to the
 * element's four request events and reports back through IVideoRecorderController. Starting a
 * recording turns the preview on and starts the camera on a new .mp4 path, named from the time,
 * inside VideosFolder. Stopping publishes the file path and the frame rate and keeps the recorded
 * length for Text. Cleanup stops any recording and turns the preview off.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;

[assembly: ExportRenderer(typeof(PowerFrail.VideoRecorder), typeof(PowerFrail.Shell.VideoRecorderRenderer))]
namespace PowerFrail.Shell
{
    /// <summary>
    /// The video recorder of the text platform: records with the device's camera into a new file
    /// in the app's data folder (PowerFrail/videos)
    /// </summary>
    public class VideoRecorderRenderer : ViewRenderer<VideoRecorder>
    {
        private readonly Camera camera = new Camera();
        /// <summary>
        /// Holds the length returned by the last Stop; Text shows it beside the recorded file.
        /// </summary>
        private TimeSpan recorded;

        private IVideoRecorderController Controller => Element;

        /// <summary>
        /// Where the recorded videos go
        /// </summary>
        public static string VideosFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "PowerFrail", "videos");

        /// <summary>
        /// The subscriptions move from the old element to the new one, so only the attached element
        /// controls the camera.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<VideoRecorder> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.StartPreviewingRequested -= OnStartPreviewing;
                e.OldElement.StartRecordingRequested -= OnStartRecording;
                e.OldElement.StopRecordingRequested -= OnStopRecording;
                e.OldElement.CleanupRequested -= OnCleanup;
            }
            if (e.NewElement != null)
            {
                e.NewElement.StartPreviewingRequested += OnStartPreviewing;
                e.NewElement.StartRecordingRequested += OnStartRecording;
                e.NewElement.StopRecordingRequested += OnStopRecording;
                e.NewElement.CleanupRequested += OnCleanup;
            }
        }

        private void OnStartPreviewing(object sender, EventArgs e)
        {
            Controller.IsPreviewing = true;
        }

        private void OnStartRecording(object sender, EventArgs e)
        {
            // A second start while recording is ignored, so the file that is being recorded is not
            // replaced.
            if (camera.IsRecording)
                return;
            Controller.IsPreviewing = true;
            Directory.CreateDirectory(VideosFolder);
            // The name holds the local time down to milliseconds, so recordings started in
            // different milliseconds get different files.
            string name = "video_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + ".mp4";
            camera.Start(Path.Combine(VideosFolder, name));
        }

        private void OnStopRecording(object sender, EventArgs e)
        {
            if (!camera.IsRecording)
                return;
            // The path is read before Stop is called. VideoFileName and VideoFrameRate change only
            // when a recording that is running stops.
            string path = camera.Path;
            recorded = camera.Stop();
            Controller.VideoFileName = path;
            Controller.VideoFrameRate = camera.FrameRate;
        }

        private void OnCleanup(object sender, EventArgs e)
        {
            // Cleanup reuses the stop handler, which does nothing when no recording is running, so
            // the last recorded file stays on the element.
            OnStopRecording(sender, e);
            Controller.IsPreviewing = false;
        }

        public override string Text
        {
            get
            {
                string text = "camera (" + Element.Camera.ToString().ToLowerInvariant() + ", " + Element.Orientation.ToString().ToLowerInvariant() + "): ";
                // While recording, Text shows the elapsed time and the target file. Otherwise it
                // shows the preview state and, once a recording has stopped, that recording's
                // file, length and frame rate.
                if (camera.IsRecording)
                    return text + "recording " + Format(camera.Elapsed) + " into " + Path.GetFileName(camera.Path);
                text += Element.IsPreviewing ? "preview" : "off";
                if (Element.VideoFileName != null)
                    text += ", recorded " + Path.GetFileName(Element.VideoFileName) + " (" + Format(recorded) + ", " + Element.VideoFrameRate + " fps)";
                return text;
            }
        }

        private static string Format(TimeSpan time) =>
            string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}.{2:000}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
    }
}
