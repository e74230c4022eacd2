// Stand-in for Plugin.Media (no registry here serves it): the phone's gallery. Picking a video asks
// the text shell for a video file's path; an empty answer cancels.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Platform.Text;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path, string albumPath) { Path = path; AlbumPath = albumPath; }
        public string Path { get; }
        public string AlbumPath { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> PickVideoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Gallery();

        sealed class Gallery : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);
            /// <summary>
            /// This stub always answers true; the real plugin reports whether the device has a
            /// camera.
            /// </summary>
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;

            public async Task<MediaFile> PickVideoAsync()
            {
                var path = await FormsApplication.Current.Ask(Question.Prompt("Gallery", "Path of a video file (empty cancels)", "OK", null, null));
                if (string.IsNullOrWhiteSpace(path))
                    return null;
                path = System.IO.Path.GetFullPath(path.Trim());
                return File.Exists(path) ? new MediaFile(path, path) : null;
            }
        }
    }
}
