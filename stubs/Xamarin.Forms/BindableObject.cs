// Stand-in for Xamarin.Forms (no registry here serves it): bindable objects, bindable properties
// and bindings, with the members that PowerFrail's code and XAML use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal string Key;
        internal BindingPropertyChangedDelegate Changed;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;

        /// <summary>
        /// The validateValue and propertyChanging callbacks are accepted but never called, so a
        /// rejected value is still stored and nothing runs before a change; Xamarin.Forms calls
        /// both, and throws ArgumentException when validation fails.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType && defaultValueCreator == null)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, Key = propertyName, ReturnType = returnType, DeclaringType = declaringType,
                DefaultValue = defaultValue, DefaultBindingMode = defaultBindingMode, Changed = propertyChanged,
                Coerce = coerceValue, DefaultCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null)
        {
            var property = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);
            property.Key = declaringType.Name + "." + propertyName;
            return property;
        }

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindablePropertyKey(Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged));
        }

        /// <summary>The static XProperty field of a type, or null.</summary>
        internal static BindableProperty Find(Type type, string name)
        {
            var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field?.GetValue(null) as BindableProperty;
        }
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
        public BindableProperty BindableProperty { get; private set; }
    }

    /// <summary>
    /// Only PropertyChanged is raised; unlike the Xamarin.Forms class, this stub does not implement
    /// INotifyPropertyChanging and has no PropertyChanging event.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, BindingExpression> bindings = new Dictionary<string, BindingExpression>();
        object bindingContext;
        bool bindingContextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return bindingContext; }
            set { bindingContextSet = true; ChangeBindingContext(value); }
        }

        internal void SetInheritedBindingContext(object context)
        {
            if (!bindingContextSet)
                ChangeBindingContext(context);
        }

        void ChangeBindingContext(object context)
        {
            if (ReferenceEquals(bindingContext, context))
                return;
            bindingContext = context;
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            foreach (var binding in new List<BindingExpression>(bindings.Values))
                binding.Apply();
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public object GetValue(BindableProperty property)
        {
            object value;
            if (values.TryGetValue(property.Key, out value))
                return value;
            return property.DefaultCreator != null ? property.DefaultCreator(this) : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property.Coerce != null)
                value = property.Coerce(this, value);
            object old = GetValue(property);
            if (Equals(old, value))
                return;
            values[property.Key] = value;
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value) => SetValue(propertyKey.BindableProperty, value);

        /// <summary>Backing store of the stand-in's own properties.</summary>
        internal T Get<T>(T defaultValue = default(T), [CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        internal void Set<T>(T value, [CallerMemberName] string name = null)
        {
            object old;
            if (values.TryGetValue(name, out old) && Equals(old, value))
                return;
            values[name] = value;
            OnPropertyChanged(name);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBinding(targetProperty.PropertyName, binding);

        /// <summary>Binds the property of that name (a bindable one, or a plain CLR property).</summary>
        internal void SetBinding(string name, BindingBase binding)
        {
            BindingExpression old;
            if (bindings.TryGetValue(name, out old))
                old.Detach();
            var property = BindableProperty.Find(GetType(), name);
            var mode = binding.Mode == BindingMode.Default ? (property?.DefaultBindingMode ?? BindingMode.OneWay) : binding.Mode;
            var expression = new BindingExpression(this, (Binding)binding, value => SetValueByName(name, value), PropertyType(name));
            // The source is pushed to the target on every Apply whatever the mode, so OneTime and
            // OneWayToSource act like OneWay here; only TwoWay adds the target-to-source path.
            if (mode == BindingMode.TwoWay)
                expression.WatchTarget(name);
            bindings[name] = expression;
            expression.Apply();
        }

        internal Type PropertyType(string name)
        {
            var property = BindableProperty.Find(GetType(), name);
            if (property != null)
                return property.ReturnType;
            return ClrProperty(name)?.PropertyType ?? typeof(object);
        }

        internal PropertyInfo ClrProperty(string name)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                    return info;
            }
            return null;
        }

        /// <summary>Sets a property by name, converting the value to its type (XAML, bindings and setters).</summary>
        internal void SetValueByName(string name, object value)
        {
            var property = BindableProperty.Find(GetType(), name);
            if (property != null)
            {
                SetValue(property, TypeConversion.Convert(value, property.ReturnType));
                return;
            }
            var info = ClrProperty(name);
            if (info == null || info.SetMethod == null)
                throw new InvalidOperationException("No property " + name + " on " + GetType().Name);
            info.SetValue(this, TypeConversion.Convert(value, info.PropertyType));
        }

        internal object GetValueByName(string name)
        {
            var property = BindableProperty.Find(GetType(), name);
            return property != null ? GetValue(property) : ClrProperty(name)?.GetValue(this);
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    /// <summary>
    /// There are no Converter, ConverterParameter, FallbackValue or TargetNullValue properties, so
    /// values reach the target only through TypeConversion, and a null path result is passed on as
    /// null.
    /// </summary>
    public sealed class Binding : BindingBase
    {
        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }
    }

    /// <summary>One binding at work: follows its source's path and hands each value on.</summary>
    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly Binding binding;
        readonly Action<object> apply;
        readonly Type targetType;
        readonly List<Tuple<INotifyPropertyChanged, PropertyChangedEventHandler>> watched = new List<Tuple<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        string targetName;
        bool updating;

        public BindingExpression(BindableObject target, Binding binding, Action<object> apply, Type targetType)
        {
            this.target = target; this.binding = binding; this.apply = apply; this.targetType = targetType;
        }

        /// <summary>
        /// Paths are split on dots only, so the indexer syntax that Xamarin.Forms accepts, such as
        /// "Items[0]", is read as a plain property name.
        /// </summary>
        string[] Parts => string.IsNullOrEmpty(binding.Path) || binding.Path == "." ? new string[0] : binding.Path.Split('.');

        public void Apply()
        {
            Unwatch();
            object value = binding.Source ?? target.BindingContext;
            if (value == null)
                return;
            foreach (var part in Parts)
            {
                var notifier = value as INotifyPropertyChanged;
                if (notifier != null)
                {
                    string name = part;
                    PropertyChangedEventHandler handler = (s, e) => { if (e.PropertyName == name || string.IsNullOrEmpty(e.PropertyName)) Apply(); };
                    notifier.PropertyChanged += handler;
                    watched.Add(Tuple.Create(notifier, handler));
                }
                value = value.GetType().GetProperty(part)?.GetValue(value);
                if (value == null)
                    break;
            }
            // StringFormat is applied whatever the target property's type, where Xamarin.Forms
            // applies it only when the target is a string.
            if (binding.StringFormat != null)
                value = string.Format(binding.StringFormat, value);
            updating = true;
            try { apply(value); }
            finally { updating = false; }
        }

        /// <summary>Two-way: a change of the target's property goes back to the source.</summary>
        public void WatchTarget(string name)
        {
            targetName = name;
            target.PropertyChanged += TargetChanged;
        }

        void TargetChanged(object sender, PropertyChangedEventArgs e)
        {
            if (updating || e.PropertyName != targetName || Parts.Length == 0)
                return;
            object source = binding.Source ?? target.BindingContext;
            var parts = Parts;
            for (int i = 0; i < parts.Length - 1 && source != null; i++)
                source = source.GetType().GetProperty(parts[i])?.GetValue(source);
            if (source == null)
                return;
            object value = target.GetValueByName(targetName);
            var bindable = source as BindableObject;
            if (bindable != null)
                bindable.SetValueByName(parts[parts.Length - 1], value);
            else
            {
                var info = source.GetType().GetProperty(parts[parts.Length - 1]);
                info?.SetValue(source, TypeConversion.Convert(value, info.PropertyType));
            }
        }

        void Unwatch()
        {
            foreach (var pair in watched)
                pair.Item1.PropertyChanged -= pair.Item2;
            watched.Clear();
        }

        public void Detach()
        {
            Unwatch();
            if (targetName != null)
                target.PropertyChanged -= TargetChanged;
        }
    }
}
