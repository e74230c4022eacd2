// Stand-in for Xamarin.Forms (no registry here serves it): elements, visual elements, views,
// gestures, styles and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public string ClassId { get => Get<string>(); set => Set(value); }

        public Element Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                if (value != null)
                    SetInheritedBindingContext(value.BindingContext);
                OnPropertyChanged();
            }
        }

        /// <summary>The children in the element tree, in their order.</summary>
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                child.SetInheritedBindingContext(BindingContext);
        }

        public T FindByName<T>(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                object found;
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out found))
                    return (T)found;
            }
            return default(T);
        }

        internal void Adopt(Element child)
        {
            if (child != null)
                child.Parent = this;
        }
    }

    /// <summary>A list that makes its items the children of its owner.</summary>
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        internal ElementCollection(Element owner) { this.owner = owner; }

        /// <summary>
        /// Items are adopted on insert and replace, but RemoveItem is not overridden, so a removed
        /// element keeps its Parent; Xamarin.Forms clears the parent of a removed child.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            owner.Adopt(item);
        }
    }

    public class VisualElement : NavigableElement
    {
        public VisualElement()
        {
            Triggers = new TriggerCollection(this);
        }

        public bool IsVisible { get => Get(true); set => Set(value); }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public bool InputTransparent { get => Get(false); set => Set(value); }
        public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
        public double HeightRequest { get => Get(-1.0); set => Set(value); }
        public double WidthRequest { get => Get(-1.0); set => Set(value); }
        public double Scale { get => Get(1.0); set => Set(value); }
        public double TranslationX { get => Get(0.0); set => Set(value); }
        public double TranslationY { get => Get(0.0); set => Set(value); }
        public double Width { get => Get(-1.0); internal set => Set(value); }
        public double Height { get => Get(-1.0); internal set => Set(value); }
        public IList<TriggerBase> Triggers { get; }
        public ResourceDictionary Resources { get => Get<ResourceDictionary>(); set => Set(value); }

        public Style Style
        {
            get => Get<Style>();
            set
            {
                // The setters of a replaced style are never undone, so its values stay on the
                // element; Xamarin.Forms removes the old style's values when a new one is set.
                Set(value);
                if (value != null)
                    foreach (var setter in value.Setters)
                        setter.Apply(this);
            }
        }
    }

    public class NavigableElement : Element
    {
        /// <summary>The navigation of the page this element stands on (popups use the main one).</summary>
        public INavigation Navigation => Platform.Text.FormsApplication.Navigation;
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ObservableCollection<IGestureRecognizer>();
        }

        public LayoutOptions HorizontalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public LayoutOptions VerticalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public event EventHandler Tapped;
        internal void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale = 1)
        {
            Status = status; Scale = scale;
        }
        public GestureStatus Status { get; }
        public double Scale { get; }
    }

    public class PinchGestureRecognizer : Element, IGestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;
        internal void SendPinch(View sender, PinchGestureUpdatedEventArgs e) => PinchUpdated?.Invoke(sender, e);
    }

    public class PanUpdatedEventArgs : EventArgs
    {
        public PanUpdatedEventArgs(GestureStatus type, double totalx = 0, double totaly = 0)
        {
            StatusType = type; TotalX = totalx; TotalY = totaly;
        }
        public GestureStatus StatusType { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    public class PanGestureRecognizer : Element, IGestureRecognizer
    {
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;
        internal void SendPan(View sender, PanUpdatedEventArgs e) => PanUpdated?.Invoke(sender, e);
    }

    public sealed class ResourceDictionary : Dictionary<string, object> { }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        /// <summary>The property's name where it has no bindable property (XAML).</summary>
        internal string PropertyName;
        public object Value { get; set; }

        internal string Name => Property?.PropertyName ?? PropertyName;

        internal void Apply(BindableObject target)
        {
            if (Xaml.XamlLoader.IsSkipped(target, Name))
                return;
            target.SetValueByName(Name, Value);
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty("Setters")]
    public abstract class TriggerBase
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal abstract void Attach(VisualElement element);
    }

    /// <summary>Sets its setters while the bound value equals Value, and restores them after.</summary>
    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger(Type targetType) { TargetType = targetType; }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void Attach(VisualElement element)
        {
            Dictionary<Setter, object> saved = null;
            var expression = new BindingExpression(element, (Binding)Binding, value =>
            {
                bool match = Equals(value, Value) || (value != null && Value != null && Equals(value.ToString(), Value.ToString()));
                if (match && saved == null)
                {
                    saved = Setters.ToDictionary(s => s, s => element.GetValueByName(s.Name));
                    foreach (var setter in Setters)
                        setter.Apply(element);
                }
                else if (!match && saved != null)
                {
                    foreach (var pair in saved)
                        element.SetValueByName(pair.Key.Name, pair.Value);
                    saved = null;
                }
            }, typeof(object));
            element.BindingContextChanged += (s, e) => expression.Apply();
            expression.Apply();
        }
    }

    /// <summary>
    /// Triggers are attached on insert only: a trigger put in by the indexer is never attached and
    /// a removed one stays attached, where Xamarin.Forms attaches and detaches with the collection.
    /// </summary>
    sealed class TriggerCollection : Collection<TriggerBase>
    {
        readonly VisualElement owner;
        public TriggerCollection(VisualElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(owner);
        }
    }
}
