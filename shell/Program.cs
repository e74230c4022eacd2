using System;
using System.IO;
using System.Text;
using Xamarin.Forms.Platform.Text;

namespace PowerFrail.Shell
{
    /// <summary>
    /// The start: PowerFrail on the text-shell platform
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Init the platform and load the app on it
        /// </summary>
        public static FormsApplication Start(TextReader input, TextWriter output)
        {
            Forms.Init();
            var platform = new FormsApplication(input, output);
            platform.LoadApplication(new App());
            return platform;
        }

        public static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Start(Console.In, Console.Out).Run();
        }
    }
}
