// Stand-in for Xamarin.Forms (no registry here serves it): pages, navigation, the application,
// Device, DependencyService and the attributes the code uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public string Title { get => Get<string>(); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        protected virtual void OnAppearing() { }
        internal void SendAppearing() => OnAppearing();

        public Task DisplayAlert(string title, string message, string cancel) =>
            FormsApplication.Current.Ask(Question.Alert(title, message, cancel));

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            await FormsApplication.Current.Ask(Question.Alert(title, message, accept, cancel)) == accept;

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            FormsApplication.Current.Ask(Question.Sheet(title, cancel, destruction, buttons));

        /// <summary>
        /// Question.Prompt ignores placeholder, maxLength, keyboard, initialValue, accept and
        /// cancel, and it takes any typed line as the reply. Here the prompt cannot be cancelled to
        /// give null, as it can in Xamarin.Forms.
        /// </summary>
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
            string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "") =>
            FormsApplication.Current.Ask(Question.Prompt(title, message, accept, cancel, placeholder));
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get => Get<View>();
            set { Set(value); Adopt(value); }
        }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) { Push(root); }

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public Page CurrentPage => stack.LastOrDefault();
        internal override IEnumerable<Element> LogicalChildren => stack;

        internal void Push(Page page)
        {
            stack.Add(page);
            page.Parent = this;
        }

        internal Page Pop()
        {
            if (stack.Count < 2)
                return null;
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return page;
        }
    }

    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
        }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; }

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                mainPage = value;
                if (value != null)
                    value.Parent = this;
                FormsApplication.Current?.MainPageChanged();
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        /// <summary>
        /// Always Android in this stub, whatever the host. Xamarin.Forms reports the platform the
        /// app actually runs on.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static void StartTimer(TimeSpan interval, Func<bool> callback) => FormsApplication.Current.StartTimer(interval, callback);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    /// <summary>Finds a platform's implementation of an interface among the [assembly: Dependency] types.</summary>
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            object instance;
            if (instances.TryGetValue(typeof(T), out instance))
                return (T)instance;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                .Select(d => d.Implementor)
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (type == null)
                return null;
            instance = Activator.CreateInstance(type);
            instances[typeof(T)] = instance;
            return (T)instance;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }
}

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions compilationOptions) { XamlCompilationOptions = compilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android { }
    public sealed class iOS { }
}
