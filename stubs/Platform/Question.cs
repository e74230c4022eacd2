// Stand-in for the phone's dialogs (text-shell platform): an alert, action sheet, prompt or
// permission request, printed as a question and answered by the next line.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Text
{
    public sealed class Question
    {
        readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        /// <summary>The answers to choose from; none for a prompt, which takes the line as it is.</summary>
        public IReadOnlyList<string> Options { get; private set; }
        internal Task<string> Answered => answer.Task;

        public static Question Alert(string title, string message, string cancel) =>
            new Question { Title = title, Message = message, Options = new[] { cancel ?? "OK" } };

        public static Question Alert(string title, string message, string accept, string cancel) =>
            new Question { Title = title, Message = message, Options = new[] { accept, cancel } };

        public static Question Sheet(string title, string cancel, string destruction, string[] buttons, string message = null) =>
            new Question { Title = title, Message = message, Options = buttons.Concat(new[] { destruction, cancel }).Where(b => b != null).ToArray() };

        /// <summary>
        /// accept, cancel and placeholder are ignored, so a prompt takes whatever line is typed and
        /// never gives null for a cancel.
        /// </summary>
        public static Question Prompt(string title, string message, string accept, string cancel, string placeholder) =>
            new Question { Title = title, Message = message, Options = new string[0] };

        /// <summary>Takes a line as the answer: an option's number or text (any line closes a one-button alert); false when it fits none.</summary>
        internal bool Answer(string line)
        {
            line = line.Trim();
            string chosen = null;
            int number;
            if (Options.Count == 0)
                chosen = line;
            else if (Options.Count == 1)
                chosen = Options[0];
            else if (int.TryParse(line, out number) && number >= 1 && number <= Options.Count)
                chosen = Options[number - 1];
            else
                chosen = Options.FirstOrDefault(o => string.Equals(o, line, System.StringComparison.CurrentCultureIgnoreCase));
            if (chosen == null)
                return false;
            answer.SetResult(chosen);
            return true;
        }

        public override string ToString()
        {
            var lines = new List<string> { "? " + Title };
            if (!string.IsNullOrEmpty(Message))
                lines.Add("  " + Message);
            if (Options.Count == 0)
                lines.Add("  (type the answer)");
            else if (Options.Count == 1)
                lines.Add("  (enter: " + Options[0] + ")");
            else
                lines.AddRange(Options.Select((o, i) => "  " + (i + 1) + ") " + o));
            return string.Join("\n", lines);
        }
    }
}
