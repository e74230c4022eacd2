// Stand-in for Xamarin.Forms' XAML loader (no registry here serves Xamarin.Forms): builds a page's
// element tree from the XAML embedded in its assembly, as InitializeComponent asks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class XamlLoader
    {
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        const string XNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>Purely visual properties that the text screen has no use for: skipped where a type does not hold them.</summary>
        static readonly HashSet<string> Visual = new HashSet<string>
        {
            "FontSize", "FontFamily", "FontAttributes", "LineHeight", "HasShadow", "CornerRadius", "Aspect", "RowHeight",
            "SeparatorColor", "IndicatorColor", "IndicatorSize", "SelectedIndicatorColor", "HorizontalScrollBarVisibility",
            "VerticalScrollBarVisibility", "IsSwipeEnabled", "IndicatorView", "HasSystemPadding", "PositionIn", "PositionOut",
            "ScaleIn", "ScaleOut", "DurationIn", "DurationOut", "EasingIn", "EasingOut", "Padding", "Margin", "TextColor",
            "HorizontalTextAlignment", "VerticalTextAlignment", "BorderColor", "BackgroundColor", "HorizontalOptions", "VerticalOptions"
        };

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static bool IsSkipped(object target, string name) =>
            Visual.Contains(name) && target.GetType().GetProperty(name) == null && (!(target is BindableObject) || BindableProperty.Find(target.GetType(), name) == null);

        /// <summary>Loads the XAML resource into the instance its x:Class names.</summary>
        public static void Load(object root, string resourceName)
        {
            string xaml;
            using (var stream = root.GetType().Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML resource " + resourceName);
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    xaml = reader.ReadToEnd();
            }
            LoadXaml(root, xaml);
        }

        public static void LoadXaml(object root, string xaml)
        {
            var document = XDocument.Parse(xaml);
            var context = new Context { Root = root, Names = new Dictionary<string, object>() };
            if (root is Element element)
                element.NameScope = context.Names;
            Populate(root, document.Root, context);
        }

        sealed class Context
        {
            public object Root;
            public Dictionary<string, object> Names;
            public Type TargetType;
        }

        static object Create(XElement node, Context context)
        {
            if (node.Name.LocalName == "OnPlatform")
                return OnPlatform(node, context);
            var type = ResolveType(node.Name);
            if (type == typeof(DataTemplate))
            {
                var content = node.Elements().Single();
                var templateContext = new Context { Root = context.Root, Names = new Dictionary<string, object>(), TargetType = context.TargetType };
                return new DataTemplate(() => Create(content, templateContext));
            }
            object instance;
            var targetType = node.Attribute("TargetType");
            if (targetType != null && (type == typeof(Style) || typeof(TriggerBase).IsAssignableFrom(type)))
            {
                var target = ResolveTypeName(targetType.Value, node);
                instance = Activator.CreateInstance(type, target);
                context = new Context { Root = context.Root, Names = context.Names, TargetType = target };
            }
            else
                instance = Activator.CreateInstance(type);
            Populate(instance, node, context);
            return instance;
        }

        /// <summary>An OnPlatform&lt;T&gt; of the x:TypeArguments, built as any element, gives its value for this platform.</summary>
        static object OnPlatform(XElement node, Context context)
        {
            var type = typeof(OnPlatform<>).MakeGenericType(ResolveTypeName(node.Attribute(XName.Get("TypeArguments", XNamespace)).Value, node));
            var onPlatform = Activator.CreateInstance(type);
            Populate(onPlatform, node, context);
            return type.GetMethod("op_Implicit").Invoke(null, new[] { onPlatform });
        }

        static void Populate(object instance, XElement node, Context context)
        {
            var name = node.Attribute(XName.Get("Name", XNamespace));
            if (name != null)
                context.Names[name.Value] = instance;
            foreach (var attribute in node.Attributes().OrderBy(a => a.Name.LocalName == "Style" ? 0 : 1))
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name.NamespaceName == XNamespace || attribute.Name.LocalName == "TargetType" && context.TargetType != null && (instance is Style || instance is TriggerBase))
                    continue;
                SetAttribute(instance, attribute.Name.LocalName, attribute.Value, node, context);
            }
            foreach (var child in node.Elements())
            {
                // A child of a ResourceDictionary needs x:Key. Without it, as with an implicit
                // Style that Xamarin.Forms files under its TargetType, reading the missing
                // attribute's Value throws NullReferenceException.
                string local = child.Name.LocalName;
                if (local.Contains("."))
                    SetPropertyElement(instance, local.Substring(local.LastIndexOf('.') + 1), child, context);
                else if (instance is ResourceDictionary resources)
                    resources[child.Attribute(XName.Get("Key", XNamespace)).Value] = Create(child, context);
                else
                {
                    var content = instance.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    if (content == null)
                        throw new InvalidOperationException(instance.GetType().Name + " takes no content");
                    AddOrSet(instance, content.Name, Create(child, context));
                }
            }
        }

        static void SetPropertyElement(object instance, string property, XElement node, Context context)
        {
            var children = node.Elements().ToList();
            if (instance.GetType().GetProperty(property)?.PropertyType == typeof(ResourceDictionary))
            {
                var resources = new ResourceDictionary();
                Populate(resources, children.Count == 1 && children[0].Name.LocalName == "ResourceDictionary" ? children[0] : node, context);
                SetProperty(instance, property, resources);
                return;
            }
            foreach (var child in children)
                AddOrSet(instance, property, Create(child, context));
        }

        /// <summary>Adds to a collection property, or sets a single value.</summary>
        static void AddOrSet(object instance, string property, object value)
        {
            var info = instance.GetType().GetProperty(property);
            if (info != null && !(value is IEnumerable) && info.GetValue(instance) is IList list && !(info.GetValue(instance) is string))
                list.Add(value);
            else
                SetProperty(instance, property, value);
        }

        static void SetAttribute(object instance, string name, string text, XElement node, Context context)
        {
            if (name.Contains("."))
            {
                var owner = ResolveTypeName(name.Substring(0, name.IndexOf('.')), node);
                var setter = owner.GetMethod("Set" + name.Substring(name.IndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
                if (setter == null)
                    throw new InvalidOperationException("No attached property " + name);
                var parameter = setter.GetParameters()[1].ParameterType;
                setter.Invoke(null, new[] { instance, TypeConversion.Convert(Evaluate(text, node, context), parameter) });
                return;
            }
            var eventInfo = instance.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                MethodInfo method = null;
                for (var type = context.Root.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(text, Members | BindingFlags.DeclaredOnly);
                if (method == null)
                    throw new InvalidOperationException("No handler " + text + " on " + context.Root.GetType().Name);
                eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, context.Root, method));
                return;
            }
            if (instance is Setter setterInstance && name == "Property")
            {
                setterInstance.Property = BindableProperty.Find(context.TargetType, text);
                setterInstance.PropertyName = text;
                return;
            }
            SetProperty(instance, name, Evaluate(text, node, context));
        }

        static void SetProperty(object instance, string name, object value)
        {
            var bindable = instance as BindableObject;
            var info = instance.GetType().GetProperty(name);
            if (info == null && (bindable == null || BindableProperty.Find(instance.GetType(), name) == null))
            {
                // A name from Visual that the target cannot hold is dropped silently, and any
                // other unknown name throws InvalidOperationException, while the Xamarin.Forms
                // loader reports every property it cannot assign as a XamlParseException.
                if (Visual.Contains(name))
                    return;
                throw new InvalidOperationException("No property " + name + " on " + instance.GetType().Name);
            }
            if (value is BindingBase binding && !typeof(BindingBase).IsAssignableFrom(info?.PropertyType ?? typeof(object)) && bindable != null)
                bindable.SetBinding(name, binding);
            else if (bindable != null)
                bindable.SetValueByName(name, value);
            else
                info.SetValue(instance, TypeConversion.Convert(value, info.PropertyType));
        }

        /// <summary>An attribute's value: its text, or what its markup extension gives.</summary>
        static object Evaluate(string text, XElement node, Context context)
        {
            if (!text.StartsWith("{"))
                return text;
            if (text.StartsWith("{}"))
                return text.Substring(2);
            var body = text.Substring(1, text.Length - 2).Trim();
            int space = body.IndexOfAny(new[] { ' ', '\t', '\n', '\r' });
            string extension = space < 0 ? body : body.Substring(0, space);
            var args = SplitArguments(space < 0 ? "" : body.Substring(space + 1));
            string first = args.Count > 0 && !args[0].Contains("=") ? args[0] : null;
            Func<string, string> named = key => args.Where(a => a.StartsWith(key + "=")).Select(a => Unquote(a.Substring(key.Length + 1))).FirstOrDefault();
            switch (extension)
            {
                case "x:Static":
                    var member = first.Substring(first.LastIndexOf('.') + 1);
                    var type = ResolveTypeName(first.Substring(0, first.LastIndexOf('.')), node);
                    var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
                    var field = type.GetField(member, flags);
                    if (field != null)
                        return field.GetValue(null);
                    var property = type.GetProperty(member, flags);
                    if (property == null)
                        throw new InvalidOperationException("No static member " + first);
                    return property.GetValue(null);
                case "StaticResource":
                    return FindResource(first ?? named("Key"), context);
                case "x:Reference":
                    var referenceName = first ?? named("Name");
                    object reference;
                    if (!context.Names.TryGetValue(referenceName, out reference))
                        throw new InvalidOperationException("No element named " + referenceName);
                    return reference;
                // Only Path, Mode and StringFormat are read; Source, Converter, ConverterParameter
                // and the other Binding arguments that Xamarin.Forms applies are ignored.
                case "Binding":
                    BindingMode mode = BindingMode.Default;
                    if (named("Mode") != null)
                        mode = (BindingMode)Enum.Parse(typeof(BindingMode), named("Mode"));
                    return new Binding(first ?? named("Path"), mode, stringFormat: named("StringFormat"));
                // Extensions that Xamarin.Forms supports in the x namespace, such as x:Null and
                // x:Type, land here and fail, since ResolveType throws "Unknown XAML namespace"
                // for that namespace.
                default:
                    var extensionType = ResolveTypeName(extension, node);
                    var instance = Activator.CreateInstance(extensionType);
                    foreach (var arg in args.Where(a => a.Contains("=")))
                    {
                        var key = arg.Substring(0, arg.IndexOf('=')).Trim();
                        var info = extensionType.GetProperty(key);
                        info.SetValue(instance, TypeConversion.Convert(Unquote(arg.Substring(arg.IndexOf('=') + 1)), info.PropertyType));
                    }
                    var provider = instance as IMarkupExtension;
                    if (provider == null)
                        throw new InvalidOperationException(extension + " is no markup extension");
                    // The extension is given null as its service provider, where Xamarin.Forms
                    // passes one that answers for the target object and property, the name scope
                    // and the resources.
                    return provider.ProvideValue(null);
            }
        }

        /// <summary>
        /// Searches only the root's Resources, then the root as an Application, then
        /// Application.Current. A key in the Resources of an element between the use and the root,
        /// which Xamarin.Forms also finds, throws "No resource" here.
        /// </summary>
        static object FindResource(string key, Context context)
        {
            object value;
            if (context.Root is VisualElement page && page.Resources != null && page.Resources.TryGetValue(key, out value))
                return value;
            if (context.Root is Application app && app.Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new InvalidOperationException("No resource " + key);
        }

        /// <summary>Splits "A, B='x, y', C={D}" at the top-level commas.</summary>
        static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted && c == '\\' && i + 1 < text.Length)
                {
                    current.Append(c).Append(text[++i]);
                    continue;
                }
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '{') depth++;
                else if (!quoted && c == '}') depth--;
                if (c == ',' && !quoted && depth == 0)
                {
                    result.Add(current.ToString().Trim());
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            if (current.ToString().Trim().Length > 0)
                result.Add(current.ToString().Trim());
            return result;
        }

        static string Unquote(string text)
        {
            text = text.Trim();
            if (!text.StartsWith("'"))
                return text;
            var result = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
                result.Append(text[i] == '\\' ? text[++i] : text[i]);
            return result.ToString();
        }

        static Type ResolveTypeName(string prefixed, XElement node)
        {
            int colon = prefixed.IndexOf(':');
            var ns = colon < 0 ? node.GetDefaultNamespace() : node.GetNamespaceOfPrefix(prefixed.Substring(0, colon));
            return ResolveType(ns + prefixed.Substring(colon + 1));
        }

        static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            string clr = ns == FormsNamespace || ns == "" ? "Xamarin.Forms"
                : ns.StartsWith("clr-namespace:") ? ns.Substring("clr-namespace:".Length).Split(';')[0]
                : throw new InvalidOperationException("Unknown XAML namespace " + ns);
            string fullName = clr + "." + name.LocalName;
            Type type;
            if (!types.TryGetValue(fullName, out type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName + "Extension")).FirstOrDefault(t => t != null);
                if (type == null)
                    throw new InvalidOperationException("Unknown XAML type " + fullName);
                types[fullName] = type;
            }
            return type;
        }
    }
}
