using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using PowerFrail.Shell;
using Xamarin.Forms.Platform.Text;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PowerFrail.Tests
{
    /// <summary>
    /// The program as a new user starts it from the shell: its own home folder (database and
    /// secure storage), started as Program.cs joins it, driven with the shell's own commands.
    /// </summary>
    public sealed class Phone
    {
        static readonly ResourceManager Resources = new ResourceManager("PowerFrail.Dictionary.AppResources", typeof(App).Assembly);
        /// <summary>
        /// A fresh folder per phone, so no test sees another's database, secure storage or
        /// language.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "powerfrail-tests", Guid.NewGuid().ToString("N"));

        public Phone()
        {
            Directory.CreateDirectory(home);
            Start();
        }

        public FormsApplication Platform { get; private set; }
        public string Screen => Platform.Screen;
        public string Documents => Path.Combine(home, "Documents");

        /// <summary>Starts the program (again, as after a quit) on this phone.</summary>
        public void Start()
        {
            // HOME is process-wide, as is Application.Current, which is why the tests run one at a
            // time.
            Environment.SetEnvironmentVariable("HOME", home);
            // Cleared so that data and config folders fall back to this HOME and not to the user's
            // own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Platform = Program.Start(null, null);
        }

        /// <summary>Types the lines on the shell, one by one; the screen after the last.</summary>
        public string Do(params string[] lines)
        {
            foreach (var line in lines)
                Platform.Execute(line);
            return Screen;
        }

        public string Wait(double seconds)
        {
            Platform.Wait(TimeSpan.FromSeconds(seconds));
            return Screen;
        }

        /// <summary>Opens a page of the app on top of the current one.</summary>
        public string Show(Xamarin.Forms.Page page)
        {
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(page);
            return Do("");
        }

        /// <summary>The number the screen shows before the first item that shows the text.</summary>
        public int Item(string text)
        {
            // First throws when no item shows the text; "[12] Start" gives 12.
            var line = Screen.Split('\n').First(l => l.StartsWith("[") && l.Contains(text));
            return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
        }

        /// <summary>In VideoTest: moves the video to the two positions (s) and marks them as start and end.</summary>
        public string Mark(double start, double end)
        {
            // Invariant culture writes the seconds with a dot whatever the machine's culture is.
            Do("slide " + Item("slider") + " " + start.ToString(CultureInfo.InvariantCulture), "tap " + Text("StartingPointText"));
            return Do("slide " + Item("slider") + " " + end.ToString(CultureInfo.InvariantCulture), "tap " + Text("EndingPointText"));
        }

        /// <summary>A text of the app in Spanish, or in the language given.</summary>
        public static string Text(string key, string culture = "es-ES") => Resources.GetString(key, new CultureInfo(culture));

        /// <summary>Creates a patient from Home; the app is left on the patient's details.</summary>
        public string CreatePatient(string name, string lastName, string sex = "Mujer", string weight = "70", string height = "1.70")
        {
            // The code is the first letter of the name plus 1, so "María" gets M1 and two names
            // with the same initial get the same code.
            return Do("tap " + Text("CreatePatientText"), "type 3 " + name[0] + "1", "type 4 " + name, "type 5 " + lastName,
                "pick 6 " + height, "pick 7 " + weight, "date 8 1950-03-01", "tap " + sex, "tap " + Text("CreatePatientText"));
        }

        /// <summary>From the patient's details: New test → STS with a chair of 45 cm, Start, the permissions allowed, then the option given.</summary>
        public string StartSts(string option)
        {
            Do("tap " + Text("NewTestText"), "tap " + Text("NewSTSLongText"), "pick 5 45", "tap " + Text("StartTestText"));
            // Permission requests come one by one; the loop stops at the first question that is
            // not one, or when none is open.
            while (Platform.PendingQuestion != null && Platform.PendingQuestion.Options.Contains("Allow"))
                Do("Allow");
            return Do(Text(option));
        }
    }
}
