using Xamarin.Forms;

namespace PowerFrail
{
    /// <summary>
    /// Where a VideoPlayer's video comes from
    /// </summary>
    public abstract class VideoSource : Element
    {
    }

    /// <summary>
    /// A video in a file of the device
    /// </summary>
    public class FileVideoSource : VideoSource
    {
        public static readonly BindableProperty FileProperty =
            BindableProperty.Create(nameof(File), typeof(string), typeof(FileVideoSource));

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set { SetValue(FileProperty, value); }
        }
    }
}
