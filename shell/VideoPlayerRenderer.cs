/*
 * Drives a VideoPlayer on the text platform without decoding any video. Load reads the length from
 * the file's QuickTime movie header, and Play starts a timer that moves Position on by the time
 * measured on a stopwatch. The renderer handles the element's play and pause events while that
 * element is attached, and it writes Status and Duration back through IVideoPlayerController. The
 * field run is shared by Load, Play, pause and the timer, and raising it makes any running timer
 * stop on its next tick.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.QuickTime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;

[assembly: ExportRenderer(typeof(PowerFrail.VideoPlayer), typeof(PowerFrail.Shell.VideoPlayerRenderer))]
namespace PowerFrail.Shell
{
    /// <summary>
    /// The video player of the text platform: reads the video's length from its movie header and,
    /// while playing, moves Position on in real time
    /// </summary>
    public class VideoPlayerRenderer : ViewRenderer<VideoPlayer>
    {
        private static readonly TimeSpan Tick = TimeSpan.FromMilliseconds(40);

        private string file;
        // Counts the plays and pauses: a timer that belongs to an older play stops
        private int run;

        private IVideoPlayerController Controller => Element;

        /// <summary>
        /// The two subscriptions move from the old element to the new one, so an element that was
        /// replaced no longer drives this renderer, and then the new element's source is loaded.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<VideoPlayer> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.PlayRequested -= OnPlayRequested;
                e.OldElement.PauseRequested -= OnPauseRequested;
            }
            if (e.NewElement != null)
            {
                e.NewElement.PlayRequested += OnPlayRequested;
                e.NewElement.PauseRequested += OnPauseRequested;
                Load();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // A new source reloads from scratch. A change to Position or Duration, from a seek or
            // from Load itself, is clamped into the range from zero to Duration.
            if (e.PropertyName == VideoPlayer.SourceProperty.PropertyName)
                Load();
            else if (e.PropertyName == VideoPlayer.PositionProperty.PropertyName || e.PropertyName == VideoPlayer.DurationProperty.PropertyName)
                KeepPositionInRange();
        }

        /// <summary>
        /// Takes the element's source: its length, paused at the start (not ready when it cannot be read)
        /// </summary>
        private void Load()
        {
            // Raising run first ends any timer that is still playing the previous source.
            run++;
            file = (Element.Source as FileVideoSource)?.File;
            TimeSpan? length = string.IsNullOrWhiteSpace(file) ? null : ReadDuration(file);
            Controller.Status = VideoStatus.NotReady;
            Controller.Duration = length ?? TimeSpan.Zero;
            Element.Position = TimeSpan.Zero;
            // A missing or unreadable file stays NotReady with Duration zero, and Play then
            // refuses to start, because it starts only from Paused.
            if (length == null)
                return;
            Controller.Status = VideoStatus.Paused;
            if (Element.AutoPlay)
                Play();
        }

        /// <summary>
        /// The length in the video's movie header, or null when the file cannot be read
        /// </summary>
        public static TimeSpan? ReadDuration(string path)
        {
            try
            {
                // Takes the first QuickTime movie header among the directories read; a file that
                // is not a movie has none and so gives null.
                var header = ImageMetadataReader.ReadMetadata(path).OfType<QuickTimeMovieHeaderDirectory>().FirstOrDefault();
                if (header != null && header.GetObject(QuickTimeMovieHeaderDirectory.TagDuration) is TimeSpan duration && duration >= TimeSpan.Zero)
                    return duration;
            }
            catch (Exception)
            {
                // Missing, unreadable or not a movie: nothing to play
            }
            return null;
        }

        private void KeepPositionInRange()
        {
            if (Element.Position < TimeSpan.Zero)
                Element.Position = TimeSpan.Zero;
            else if (Element.Position > Element.Duration)
                Element.Position = Element.Duration;
        }

        private void OnPlayRequested(object sender, EventArgs e) => Play();

        private void OnPauseRequested(object sender, EventArgs e)
        {
            if (Element.Status != VideoStatus.Playing)
                return;
            // Raising run makes the playing timer stop on its next tick, before it can move
            // Position again.
            run++;
            Controller.Status = VideoStatus.Paused;
        }

        private void Play()
        {
            // Only a paused player starts, so a second play while playing, or a play on a NotReady
            // player, does nothing.
            if (Element.Status != VideoStatus.Paused)
                return;
            var player = Element;
            // A player that is at its end starts again from zero: Position 10 s with Duration 10 s
            // plays from 0.
            if (player.Position >= player.Duration)
                player.Position = TimeSpan.Zero;
            Controller.Status = VideoStatus.Playing;
            int current = ++run;
            // Plays on from start, in whole milliseconds; a seek while playing moves start
            var start = player.Position;
            var shown = start;
            var clock = Stopwatch.StartNew();
            Device.StartTimer(Tick, () =>
            {
                // The timer stops when a later load, pause or play has raised run, when the
                // renderer has been given another element, or when Status is no longer Playing.
                if (current != run || player != Element || player.Status != VideoStatus.Playing)
                    return false;
                // A Position that differs from the last value written means a seek happened, so
                // playback carries on from the new point with the stopwatch restarted.
                if (player.Position != shown)
                {
                    start = player.Position;
                    clock.Restart();
                }
                // Start 2 s with 1234.6 ms elapsed rounds to 1235 ms and gives 3.235 s.
                var position = start + TimeSpan.FromMilliseconds(Math.Round(clock.Elapsed.TotalMilliseconds));
                if (position < player.Duration)
                {
                    player.Position = shown = position;
                    return true;
                }
                // At the end, Position is pinned to Duration, run is raised and the player pauses,
                // so the next Play starts again from zero.
                player.Position = player.Duration;
                run++;
                ((IVideoPlayerController)player).Status = VideoStatus.Paused;
                return false;
            });
        }

        public override string Text
        {
            get
            {
                if (string.IsNullOrWhiteSpace(file))
                    return "video: (none)";
                string name = Path.GetFileName(file);
                if (Element.Status == VideoStatus.NotReady)
                    return "video: " + name + " (cannot be read)";
                return "video: " + name + " " + Format(Element.Position) + " / " + Format(Element.Duration) + " "
                    + (Element.Status == VideoStatus.Playing ? "playing" : "paused");
            }
        }

        /// <summary>
        /// Minutes are counted in total, so 1 h 2 min 3.5 s prints as 62:03.500.
        /// </summary>
        private static string Format(TimeSpan time) =>
            string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}.{2:000}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
    }
}
