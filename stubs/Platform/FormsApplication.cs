// Stand-in for the phone (text-shell platform for the Xamarin.Forms stand-in): its screen and touch as
// text. After each input it prints the page on top and reads one command a line; timers run on its loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Xamarin.Forms.Platform.Text
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Here this only sets the flag that the FormsApplication constructor checks, whereas the
        /// Xamarin.Forms Init of a platform also sets up that platform's services and renderers.
        /// </summary>
        public static void Init() { IsInitialized = true; }
    }

    /// <summary>A renderer of this platform: attached to its element when the element's page comes on top.</summary>
    public interface IVisualElementRenderer
    {
        /// <summary>
        /// This interface has only SetElement and Text, unlike the Xamarin.Forms renderer
        /// interfaces, which also expose the native view and measure sizes.
        /// </summary>
        void SetElement(VisualElement element);
        /// <summary>What the element shows on the text screen, or null.</summary>
        string Text { get; }
    }

    public abstract class ViewRenderer<TView> : IVisualElementRenderer where TView : View
    {
        public TView Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
        public virtual string Text => null;
    }

    public class FormsApplication
    {
        sealed class Timer { public TimeSpan Interval; public Func<bool> Callback; public DateTime Due; }

        sealed class Loop : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
            public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        static readonly Dictionary<string, string> Icons = new Dictionary<string, string>
        {
            { "\uf05a", "(i)" }, { "\uf00d", "X" }, { "\uf04a", "<<" }, { "\uf04b", "play" }, { "\uf04c", "pause" }, { "\uf04e", ">>" }
        };

        readonly TextReader input;
        readonly TextWriter output;
        readonly Loop loop = new Loop();
        readonly BlockingCollection<Action> lines = new BlockingCollection<Action>();
        readonly List<Timer> timers = new List<Timer>();
        readonly List<PopupPage> popups = new List<PopupPage>();
        readonly List<Page> modals = new List<Page>();
        readonly List<Question> questions = new List<Question>();
        readonly List<object> numbered = new List<object>();
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly Dictionary<Type, Type> rendererTypes;
        Page shown;
        int version, printedVersion = -1;

        public FormsApplication(TextReader input, TextWriter output)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() first");
            this.input = input;
            this.output = output;
            Current = this;
            Navigation = new MainNavigation(this);
            rendererTypes = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>())
                .ToDictionary(r => r.Handler, r => r.Target);
        }

        public static FormsApplication Current { get; private set; }
        internal static INavigation Navigation { get; private set; }

        /// <summary>The status bar's style, set through the app's IStatusBarStyleManager.</summary>
        public string StatusBar { get; set; } = "light";
        /// <summary>The screen as last printed.</summary>
        public string Screen { get; private set; }
        public IReadOnlyList<PopupPage> Popups => popups;
        public Question PendingQuestion => questions.FirstOrDefault();

        Application App => Application.Current;
        Page MainPage => modals.LastOrDefault() ?? (App.MainPage as NavigationPage)?.CurrentPage ?? App.MainPage;
        /// <summary>The page on top: the top popup, else the current page.</summary>
        public Page Top => (Page)popups.LastOrDefault() ?? MainPage;

        public void LoadApplication(Application application)
        {
            Application.Current = application;
            Run(() => MainPageChanged());
            Print();
        }

        internal void MainPageChanged()
        {
            version++;
            if (App?.MainPage == null || MainPage == shown)
                return;
            shown = MainPage;
            AttachRenderers(shown);
            shown.SendAppearing();
        }

        internal void PushPopup(PopupPage popup)
        {
            popups.Add(popup);
            version++;
            AttachRenderers(popup);
            popup.SendAppearing();
        }

        internal void RemovePopup(PopupPage popup)
        {
            popups.Remove(popup);
            version++;
        }

        internal Task<string> Ask(Question question)
        {
            questions.Add(question);
            version++;
            return question.Answered;
        }

        /// <summary>
        /// Unlike Device.StartTimer on a device, a callback here runs only when this loop steps:
        /// while it waits for a line, inside Wait, or when Execute makes each timer tick once
        /// before printing.
        /// </summary>
        internal void StartTimer(TimeSpan interval, Func<bool> callback) =>
            timers.Add(new Timer { Interval = interval, Callback = callback, Due = DateTime.UtcNow + interval });

        /// <summary>Runs the shell: prints the screen, then takes one command a line until quit or the end of the input.</summary>
        public void Run()
        {
            bool running = true;
            var reader = new Thread(() =>
            {
                string line;
                do
                {
                    line = input.ReadLine();
                    var taken = line;
                    lines.Add(() => running = Execute(taken));
                }
                while (line != null && line.Trim() != "quit");
            }) { IsBackground = true };
            reader.Start();
            while (running)
                if (!Step(Timeout.InfiniteTimeSpan) && version != printedVersion)
                    Print();
        }

        /// <summary>Lets the loop run for a while, as while it waits for input: timers, awaits and posted work (tests wait with it).</summary>
        public void Wait(TimeSpan duration)
        {
            var end = DateTime.UtcNow + duration;
            while (DateTime.UtcNow < end)
                Step(end - DateTime.UtcNow);
            if (version != printedVersion)
                Print();
        }

        /// <summary>One turn of the loop: an input line (then true, unless input is false), a posted action, or the due timers.</summary>
        bool Step(TimeSpan longest, bool input = true)
        {
            var due = timers.Count == 0 ? longest : timers.Min(t => t.Due) - DateTime.UtcNow;
            if (longest != Timeout.InfiniteTimeSpan && (due == Timeout.InfiniteTimeSpan || due > longest))
                due = longest;
            Action action;
            int taken = BlockingCollection<Action>.TryTakeFromAny(input ? new[] { loop.Queue, lines } : new[] { loop.Queue }, out action,
                due < TimeSpan.Zero && due != Timeout.InfiniteTimeSpan ? TimeSpan.Zero : due);
            if (taken >= 0)
            {
                Run(action);
                return taken == 1;
            }
            Run(() =>
            {
                foreach (var timer in timers.Where(t => t.Due <= DateTime.UtcNow).ToList())
                {
                    timer.Due = DateTime.UtcNow + timer.Interval;
                    if (!timer.Callback())
                        timers.Remove(timer);
                }
            });
            return false;
        }

        void Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(loop);
            try
            {
                action();
                Action next;
                while (loop.Queue.TryTake(out next))
                    next();
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        /// <summary>Carries out one line of input (an answer to the pending question, or a command), lets each running timer
        /// tick once, and prints the screen; false on quit.</summary>
        public bool Execute(string line)
        {
            if (line == null || line.Trim() == "quit")
                return false;
            string error = null;
            Run(() => error = PendingQuestion != null ? Answer(line) : Command(line.Trim()));
            var ticked = timers.Select(t => t.Due).DefaultIfEmpty().Max();
            while (timers.Any(t => t.Due <= ticked))
                Step(Timeout.InfiniteTimeSpan, false);
            Print(error);
            return true;
        }

        string Answer(string line)
        {
            var question = PendingQuestion;
            if (!question.Answer(line))
                return "Answer with one of the numbers";
            questions.Remove(question);
            version++;
            return null;
        }

        string Command(string line)
        {
            if (line == "")
                return null;
            var words = line.Split(new[] { ' ' }, 3);
            string verb = words[0], rest = line.Substring(verb.Length).Trim();
            if (verb == "outside")
            {
                var popup = popups.LastOrDefault();
                if (popup == null)
                    return "No popup is open";
                if (popup.SendBackgroundClick())
                    RemovePopup(popup);
                return null;
            }
            int number;
            bool numeric = int.TryParse(verb == "tap" ? rest : words.Length > 1 ? words[1] : null, out number);
            if (numeric && (number < 1 || number > numbered.Count))
                return "No item " + number + " on the screen";
            object target = numeric ? numbered[number - 1] : verb != "tap" ? null
                : numbered.FirstOrDefault(t => string.Equals(Describe(t), rest, StringComparison.CurrentCultureIgnoreCase))
                  ?? numbered.FirstOrDefault(t => Describe(t).IndexOf(rest, StringComparison.CurrentCultureIgnoreCase) >= 0);
            if (target == null)
                return verb == "tap" ? "Nothing to tap: " + rest
                    : "Unknown command: " + line + " (commands: tap N|text, type N text, pick N item, date N yyyy-mm-dd, slide N value, outside, quit)";
            if (!Shown(target))
                return "Item " + (numbered.IndexOf(target) + 1) + " is no longer shown";
            if (verb == "tap")
                return Tap(target);
            string value = words.Length > 2 ? words[2] : "";
            switch (verb)
            {
                case "type":
                    if (!(target is InputView entry)) return "Not an entry: " + number;
                    entry.Text = value;
                    return null;
                case "pick":
                    if (!(target is Picker picker)) return "Not a picker: " + number;
                    int item = picker.Items.IndexOf(value);
                    if (item < 0) return "No item " + value;
                    picker.SelectedIndex = item;
                    return null;
                case "date":
                    DateTime date;
                    if (!(target is DatePicker datePicker)) return "Not a date picker: " + number;
                    if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return "Give the date as yyyy-mm-dd";
                    datePicker.Date = date;
                    return null;
                case "slide":
                    double position;
                    if (!(target is Slider slider)) return "Not a slider: " + number;
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out position)) return "Give a number";
                    slider.Value = position;
                    return null;
                default:
                    return "Unknown command: " + verb;
            }
        }

        string Tap(object target)
        {
            var item = target as Tuple<ListView, int>;
            if (item != null)
                item.Item1.TapItem(item.Item2);
            else if (target is IButtonController button)
                button.SendClicked();
            else if (target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            else
                return "That cannot be tapped";
            return null;
        }

        /// <summary>Whether the item is still on the page on top, with it and its parents visible and enabled.</summary>
        bool Shown(object target)
        {
            for (var element = target as Element ?? ((Tuple<ListView, int>)target).Item1; element != Top; element = element.Parent)
                if (element == null || element is VisualElement visual && (!visual.IsVisible || !visual.IsEnabled))
                    return false;
            return true;
        }

        void AttachRenderers(Element element)
        {
            if (element is VisualElement visual && !renderers.TryGetValue(visual, out _))
                for (var type = element.GetType(); type != null; type = type.BaseType)
                {
                    Type handler;
                    if (rendererTypes.TryGetValue(type, out handler))
                    {
                        var renderer = (IVisualElementRenderer)Activator.CreateInstance(handler);
                        renderers.Add(visual, renderer);
                        renderer.SetElement(visual);
                        break;
                    }
                }
            foreach (var child in element.LogicalChildren)
                AttachRenderers(child);
        }

        void Print(string error = null)
        {
            var screen = new StringBuilder();
            numbered.Clear();
            if (App?.MainPage != null)
            {
                AttachRenderers(Top);
                screen.AppendLine("==== status bar: " + StatusBar + " ====" + (popups.Count > 0 ? " (popup)" : ""));
                Render(Top, true, screen);
            }
            if (PendingQuestion != null)
                screen.AppendLine(PendingQuestion.ToString());
            if (error != null)
                screen.AppendLine("! " + error);
            Screen = screen.ToString();
            printedVersion = version;
            output?.Write(Screen);
            output?.Write("> ");
            output?.Flush();
        }

        void Render(Element element, bool enabled, StringBuilder screen)
        {
            var visual = element as VisualElement;
            if (visual != null && !visual.IsVisible)
                return;
            enabled = enabled && (visual == null || visual.IsEnabled);
            IVisualElementRenderer renderer;
            if (visual != null && renderers.TryGetValue(visual, out renderer) && renderer.Text != null)
                screen.AppendLine(renderer.Text);
            var view = element as View;
            bool tappable = element is IButtonController || element is InputView || element is Picker || element is DatePicker
                || element is Slider || view != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            if (tappable && !(visual?.InputTransparent ?? false))
            {
                screen.AppendLine((enabled ? "[" + Number(element) + "] " : "[-] ") + Describe(element));
                return;
            }
            if (element is Label label && !string.IsNullOrEmpty(label.Text))
                screen.AppendLine(label.Text);
            else if (element is Image image && image.Source != null)
                screen.AppendLine("(image " + image.Source + ")");
            else if (element is ListView list)
            {
                int index = 0;
                foreach (var content in list.ItemViews())
                    screen.AppendLine((enabled ? "[" + Number(Tuple.Create(list, index++)) + "] " : "[-] ") + Describe(content));
                return;
            }
            else if (element is ItemsView items)
                foreach (var content in items.ItemViews())
                    Render(content, enabled, screen);
            else if (tappable)
                screen.AppendLine(Describe(element));
            foreach (var child in element.LogicalChildren)
                Render(child, enabled, screen);

            int Number(object target)
            {
                numbered.Add(target);
                return numbered.Count;
            }
        }

        /// <summary>The text a tappable shows.</summary>
        string Describe(object target)
        {
            switch (target)
            {
                case Tuple<ListView, int> item: return Describe(item.Item1.ItemViews().ElementAt(item.Item2));
                case Button button: return Icon(button.Text);
                case Syncfusion.XForms.Buttons.SfButton sfButton: return Icon(sfButton.Text);
                case ImageButton imageButton: return "(" + imageButton.Source + ")";
                case InputView entry: return "entry: " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text);
                case Picker picker: return "picker: " + picker.SelectedItem + (picker.Title != null ? " (" + picker.Title + ")" : "");
                case DatePicker date: return "date: " + date.Date.ToString("yyyy-MM-dd");
                case Slider slider: return string.Format(CultureInfo.InvariantCulture, "slider: {0:0.###} ({1:0.###} to {2:0.###})", slider.Value, slider.Minimum, slider.Maximum);
                case Label label: return label.Text;
                case Image image: return "(" + image.Source + ")";
                case Element element:
                    return string.Join(" ", element.LogicalChildren.Where(c => !(c is VisualElement v) || v.IsVisible)
                        .Select(Describe).Where(t => !string.IsNullOrEmpty(t)));
                default: return "";
            }
        }

        static string Icon(string text)
        {
            string icon;
            return text != null && Icons.TryGetValue(text, out icon) ? icon : text;
        }

        sealed class MainNavigation : INavigation
        {
            readonly FormsApplication platform;
            public MainNavigation(FormsApplication platform) { this.platform = platform; }

            NavigationPage Stack => (NavigationPage)Application.Current.MainPage;
            public IReadOnlyList<Page> NavigationStack => Stack.LogicalChildren.Cast<Page>().ToList();
            public Task PushAsync(Page page) => PushAsync(page, true);

            /// <summary>
            /// The animated flag is ignored, and the task is already complete when returned,
            /// whereas Xamarin.Forms animates the push when asked and completes the task after the
            /// transition.
            /// </summary>
            public Task PushAsync(Page page, bool animated)
            {
                Stack.Push(page);
                platform.MainPageChanged();
                return Task.CompletedTask;
            }

            public Task<Page> PopAsync() => PopAsync(true);

            /// <summary>
            /// As with PushAsync, animated is ignored and the popped page is returned at once, with
            /// no transition.
            /// </summary>
            public Task<Page> PopAsync(bool animated)
            {
                var page = Stack.Pop();
                platform.MainPageChanged();
                return Task.FromResult(page);
            }

            /// <summary>
            /// The modal page is shown on top at once with no animation, and its Parent is set to
            /// the application.
            /// </summary>
            public Task PushModalAsync(Page page)
            {
                platform.modals.Add(page);
                page.Parent = Application.Current;
                platform.MainPageChanged();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync()
            {
                var page = platform.modals.LastOrDefault();
                if (page != null)
                    platform.modals.Remove(page);
                platform.MainPageChanged();
                return Task.FromResult(page);
            }
        }
    }
}
