// Stand-in for the phone's camera (a device; no camera runs here): recording between Start and Stop
// writes a movie file that holds only its recorded length, a minimal MP4 (an ftyp box, and a moov box
// with its mvhd movie header), and reports the frame rate it records at (30).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Xamarin.Forms.Platform.Text
{
    public sealed class Camera
    {
        const uint TimeScale = 1000;
        static readonly DateTime MovieEpoch = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        readonly Stopwatch clock = new Stopwatch();

        /// <summary>Frames per second of the movies it records.</summary>
        public int FrameRate => 30;
        public bool IsRecording => Path != null;
        /// <summary>The file being recorded, or null.</summary>
        public string Path { get; private set; }
        /// <summary>How long it has been recording.</summary>
        public TimeSpan Elapsed => clock.Elapsed;

        /// <summary>Starts recording into the file at path.</summary>
        public void Start(string path)
        {
            if (IsRecording)
                throw new InvalidOperationException("The camera is already recording");
            Path = path;
            clock.Restart();
        }

        /// <summary>Stops recording and writes the movie; gives its length.</summary>
        public TimeSpan Stop()
        {
            if (!IsRecording)
                throw new InvalidOperationException("The camera is not recording");
            clock.Stop();
            var length = TimeSpan.FromMilliseconds(Math.Round(clock.Elapsed.TotalMilliseconds));
            var path = Path;
            Path = null;
            WriteMovie(path, length);
            return length;
        }

        /// <summary>Writes an MP4 file of that length holding no tracks: ftyp, then moov with mvhd (version 0).</summary>
        public static void WriteMovie(string path, TimeSpan length)
        {
            uint now = (uint)Math.Max(0, Math.Min(uint.MaxValue, (DateTime.UtcNow - MovieEpoch).TotalSeconds));
            uint duration = (uint)Math.Max(0, Math.Min(uint.MaxValue, Math.Round(length.TotalMilliseconds * TimeScale / 1000)));

            var ftyp = Box("ftyp", w =>
            {
                FourCC(w, "isom");        // major brand
                UInt32(w, 0x200);         // minor version
                FourCC(w, "isom");        // compatible brands
                FourCC(w, "mp41");
            });

            var mvhd = Box("mvhd", w =>
            {
                w.Write((byte)0);         // version 0: 32-bit times
                w.Write(new byte[3]);     // flags
                UInt32(w, now);           // creation time (seconds since 1904)
                UInt32(w, now);           // modification time
                UInt32(w, TimeScale);     // units a second
                UInt32(w, duration);      // length in those units
                UInt32(w, 0x00010000);    // preferred rate 1.0 (16.16)
                UInt16(w, 0x0100);        // preferred volume 1.0 (8.8)
                w.Write(new byte[10]);    // reserved
                foreach (var m in new uint[] { 0x00010000, 0, 0, 0, 0x00010000, 0, 0, 0, 0x40000000 })
                    UInt32(w, m);         // identity matrix
                w.Write(new byte[24]);    // pre-defined (preview, poster, selection and current times)
                UInt32(w, 1);             // next track id
            });

            var moov = Box("moov", w => w.Write(mvhd));

            var directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            using (var file = File.Create(path))
            {
                file.Write(ftyp, 0, ftyp.Length);
                file.Write(moov, 0, moov.Length);
            }
        }

        /// <summary>A box: its size (32-bit, big-endian, header included), its four-letter type, its body.</summary>
        static byte[] Box(string type, Action<BinaryWriter> body)
        {
            using (var content = new MemoryStream())
            {
                using (var writer = new BinaryWriter(content, Encoding.ASCII, true))
                    body(writer);
                using (var box = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(box, Encoding.ASCII, true))
                    {
                        UInt32(writer, (uint)(8 + content.Length));
                        FourCC(writer, type);
                        writer.Write(content.ToArray());
                    }
                    return box.ToArray();
                }
            }
        }

        static void FourCC(BinaryWriter writer, string fourCC) => writer.Write(Encoding.ASCII.GetBytes(fourCC));

        static void UInt32(BinaryWriter writer, uint value)
        {
            writer.Write((byte)(value >> 24));
            writer.Write((byte)(value >> 16));
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }

        static void UInt16(BinaryWriter writer, ushort value)
        {
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }
    }
}
