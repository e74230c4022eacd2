// Stand-in for Xamarin.Forms (no registry here serves it): the controls the pages use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>What a tap on a button does.</summary>
    public interface IButtonController
    {
        void SendClicked();
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; }
        public double NewValue { get; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get(FontAttributes.None); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
        public TextAlignment VerticalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
    }

    public class Button : View, IButtonController
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public Color BorderColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public int CornerRadius { get => Get(-1); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ImageButton : View, IButtonController
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public Aspect Aspect { get => Get(Aspect.AspectFit); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => Get(Aspect.AspectFit); set => Set(value); }
    }

    public class BoxView : View
    {
        public Color Color { get => Get(Color.Default); set => Set(value); }
        public CornerRadius CornerRadius { get => Get<CornerRadius>(); set => Set(value); }
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public Keyboard Keyboard { get => Get(Keyboard.Default); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public TextAlignment HorizontalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
    }

    public class SearchBar : InputView { }

    /// <summary>
    /// Only the string Items list is supported, with no ItemsSource or ItemDisplayBinding as in
    /// Xamarin.Forms, so SelectedItem matches only strings in Items.
    /// </summary>
    public class Picker : View
    {
        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => OnPropertyChanged(nameof(Items));
            Items = items;
        }

        public IList<string> Items { get; }
        public string Title { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => Get(-1);
            set
            {
                value = Math.Max(-1, Math.Min(value, Items.Count - 1));
                if (value == SelectedIndex)
                    return;
                Set(value);
                OnPropertyChanged(nameof(SelectedItem));
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get => SelectedIndex >= 0 ? Items[SelectedIndex] : null;
            set => SelectedIndex = Items.IndexOf(value as string);
        }
    }

    public class DatePicker : View
    {
        public DateTime Date
        {
            get => Get(DateTime.Today);
            set
            {
                var old = Date;
                value = value.Date;
                // There is no MinimumDate, so a date is clamped only from above; Xamarin.Forms
                // also clamps to MinimumDate, which defaults to 1900-01-01.
                if (value > MaximumDate) value = MaximumDate;
                if (value == old)
                    return;
                Set(value);
                DateSelected?.Invoke(this, new DateChangedEventArgs(old, value));
            }
        }

        public DateTime MaximumDate { get => Get(new DateTime(2100, 12, 31)); set => Set(value.Date); }
        public string Format { get => Get("d"); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class Slider : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Slider), 0.0, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Max(((Slider)b).Minimum, Math.Min(((Slider)b).Maximum, (double)v)),
            propertyChanged: (b, o, n) => ((Slider)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)));

        /// <summary>
        /// Setting Minimum does not re-clamp Value, and nothing checks that Minimum stays below
        /// Maximum; Xamarin.Forms coerces Value on either change and throws ArgumentException when
        /// Minimum would exceed Maximum.
        /// </summary>
        public double Minimum { get => Get(0.0); set => Set(value); }
        public double Maximum { get => Get(1.0); set { Set(value); Value = Value; } }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    /// <summary>Makes the content of a list item, a carousel page or a cell, once per item.</summary>
    public class DataTemplate
    {
        readonly Func<object> loadTemplate;
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }
        public DataTemplate(Type type) { loadTemplate = () => Activator.CreateInstance(type); }
        public object CreateContent() => loadTemplate();
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get => Get<View>();
            set { Set(value); Adopt(value); }
        }

        internal override IEnumerable<Element> LogicalChildren => View == null ? Enumerable.Empty<Element>() : new Element[] { View };
    }

    public abstract class ItemsView : View
    {
        public IEnumerable ItemsSource { get => Get<IEnumerable>(); set => Set(value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set => Set(value); }

        /// <summary>The content the template makes for each item, bound to the item.</summary>
        internal IEnumerable<Element> ItemViews()
        {
            if (ItemsSource == null || ItemTemplate == null || ItemsSource is string)
                yield break;
            foreach (var item in ItemsSource)
            {
                var content = (Element)ItemTemplate.CreateContent();
                content.Parent = this;
                content.BindingContext = item;
                yield return content;
            }
        }
    }

    public class ListView : ItemsView
    {
        /// <summary>
        /// A plain property with no ItemSelected event; in Xamarin.Forms it is a two-way bindable
        /// property whose change raises ItemSelected.
        /// </summary>
        public object SelectedItem { get => Get<object>(); set => Set(value); }

        public int RowHeight { get => Get(-1); set => Set(value); }
        public Color SeparatorColor { get => Get(Color.Default); set => Set(value); }
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>A tap on an item: it becomes the selected item, then ItemTapped.</summary>
        internal void TapItem(int index)
        {
            var item = ItemsSource.Cast<object>().ElementAt(index);
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }
    }

    public class CarouselView : ItemsView
    {
        public int Position { get => Get(0); set => Set(value); }
    }

    /// <summary>
    /// Empty here; the Xamarin.Forms control has properties such as ItemsSource, Position and the
    /// indicator colours.
    /// </summary>
    public class IndicatorView : View { }
}
