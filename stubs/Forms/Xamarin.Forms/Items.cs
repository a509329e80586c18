// Stands in for Xamarin.Forms' templated item views: DataTemplate, Cell/ViewCell, ListView
// (TemplatedItems built from ItemsSource through the template, selection, taps, ScrollTo), CarouselView and
// SwipeView with its swipe items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate;
        }

        public DataTemplate(Type type)
        {
            LoadTemplate = () => Activator.CreateInstance(type);
        }

        public Func<object> LoadTemplate { get; set; }

        /// <summary>
        /// When LoadTemplate is null this stub returns null; Xamarin.Forms throws
        /// InvalidOperationException instead.
        /// </summary>
        public object CreateContent()
        {
            return LoadTemplate?.Invoke();
        }
    }

    internal static class Templates
    {
        public static List<object> Items(IEnumerable source) => source?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>Moves the list's handler from the old items source's changes to the new one's.</summary>
        public static void Follow(IEnumerable oldSource, IEnumerable newSource, NotifyCollectionChangedEventHandler changed)
        {
            if (oldSource is INotifyCollectionChanged oldNcc) oldNcc.CollectionChanged -= changed;
            if (newSource is INotifyCollectionChanged newNcc) newNcc.CollectionChanged += changed;
        }
    }

    public abstract class Cell : Element
    {
        public event EventHandler Tapped;

        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        internal void SendTapped() => OnTapped();
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set
            {
                var old = view;
                view = value;
                this.SwapChild(old, value);
            }
        }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((Element)b).SwapChild(o as Element, n as Element));
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);

        List<Cell> templatedItems = new List<Cell>();
        List<object> items = new List<object>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }

        /// <summary>One cell per item, made through ItemTemplate with the item as BindingContext.</summary>
        public IReadOnlyList<Cell> TemplatedItems => templatedItems;

        /// <summary>The item the list was last scrolled to (ScrollTo).</summary>
        public object ScrolledTo { get; private set; }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// Only the item is recorded; position and animated are ignored and nothing scrolls,
        /// whereas Xamarin.Forms asks the platform list to scroll to the item.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            ScrolledTo = item;
        }

        /// <summary>The user tapped row <paramref name="index"/> (in TemplatedItems): selects it (unless SelectionMode
        /// is None) and raises ItemTapped.</summary>
        public void NotifyRowTapped(int index)
        {
            if (index < 0 || index >= templatedItems.Count) return;
            var cell = templatedItems[index];
            var item = items[index];
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            cell.SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        void OnSelectedItemChanged(object item)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, item == null ? -1 : items.IndexOf(item)));
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            Templates.Follow(oldSource, newSource, OnCollectionChanged);
            Rebuild();
        }

        /// <summary>
        /// Each collection change, whatever its action, rebuilds every cell from scratch here, so
        /// all cells are new objects afterwards; Xamarin.Forms updates its templated items for the
        /// changed range only.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            foreach (var cell in templatedItems) RemoveLogicalChild(cell);
            items = Templates.Items(ItemsSource);
            templatedItems = new List<Cell>();
            foreach (var item in items)
            {
                var content = ItemTemplate?.CreateContent();
                // With no ItemTemplate this stub wraps a Label showing the item's ToString in a
                // ViewCell, while Xamarin.Forms' ListView makes a TextCell with that text.
                var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
                cell.BindingContext = item;
                templatedItems.Add(cell);
                AddLogicalChild(cell);
            }
        }
    }

    public class CarouselView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).Rebuild());
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(o, n));

        List<View> templatedItems = new List<View>();
        List<object> items = new List<object>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        /// <summary>One view per item, made through ItemTemplate with the item as BindingContext.</summary>
        public IReadOnlyList<View> TemplatedItems => templatedItems;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        void OnPositionChanged(int oldPosition, int newPosition)
        {
            if (newPosition >= 0 && newPosition < items.Count) CurrentItem = items[newPosition];
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(oldPosition, newPosition));
        }

        void OnCurrentItemChanged(object oldItem, object newItem)
        {
            var index = items.IndexOf(newItem);
            if (index >= 0) Position = index;
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            Templates.Follow(oldSource, newSource, OnCollectionChanged);
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            foreach (var view in templatedItems) RemoveLogicalChild(view);
            items = Templates.Items(ItemsSource);
            templatedItems = new List<View>();
            foreach (var item in items)
            {
                var view = ItemTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                templatedItems.Add(view);
                AddLogicalChild(view);
            }
            if (items.Count == 0) return;
            if (Position >= items.Count) Position = 0;
            else CurrentItem = items[Position];
        }
    }

    public interface ISwipeItem
    {
        bool IsVisible { get; set; }
        object CommandParameter { get; set; }
        event EventHandler<EventArgs> Invoked;
        void OnInvoked();
    }

    /// <summary>The swipe items of one side of a SwipeView; its items are its logical children.</summary>
    public class SwipeItems : Element, IList<ISwipeItem>, IList
    {
        readonly List<ISwipeItem> items = new List<ISwipeItem>();

        public ISwipeItem this[int index]
        {
            get => items[index];
            set { RemoveAt(index); Insert(index, value); }
        }

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(ISwipeItem item) => Insert(items.Count, item);

        public void Insert(int index, ISwipeItem item)
        {
            items.Insert(index, item);
            if (item is Element e) AddLogicalChild(e, index);
        }

        public void RemoveAt(int index)
        {
            var item = items[index];
            items.RemoveAt(index);
            if (item is Element e) RemoveLogicalChild(e);
        }

        public bool Remove(ISwipeItem item)
        {
            var index = items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            while (items.Count > 0) RemoveAt(items.Count - 1);
        }

        public bool Contains(ISwipeItem item) => items.Contains(item);
        public int IndexOf(ISwipeItem item) => items.IndexOf(item);
        public void CopyTo(ISwipeItem[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<ISwipeItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        object IList.this[int index] { get => items[index]; set => this[index] = (ISwipeItem)value; }
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        int IList.Add(object value) { Add((ISwipeItem)value); return items.Count - 1; }
        bool IList.Contains(object value) => value is ISwipeItem s && Contains(s);
        int IList.IndexOf(object value) => value is ISwipeItem s ? IndexOf(s) : -1;
        void IList.Insert(int index, object value) => Insert(index, (ISwipeItem)value);
        void IList.Remove(object value) { if (value is ISwipeItem s) Remove(s); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }

    public class SwipeView : ContentView
    {
        public static readonly BindableProperty RightItemsProperty = BindableProperty.Create(nameof(RightItems), typeof(SwipeItems), typeof(SwipeView), null,
            propertyChanged: (b, o, n) => ((Element)b).SwapChild((Element)o, (Element)n));

        public SwipeItems RightItems { get => (SwipeItems)GetValue(RightItemsProperty); set => SetValue(RightItemsProperty, value); }
    }

    /// <summary>
    /// Unlike Xamarin.Forms' SwipeItemView, this stub has no Command, so OnInvoked only raises
    /// Invoked and runs no command with CommandParameter.
    /// </summary>
    public class SwipeItemView : ContentView, ISwipeItem
    {
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SwipeItemView), null);

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler<EventArgs> Invoked;

        /// <summary>The user tapped this swipe item.</summary>
        public void OnInvoked() => Invoked?.Invoke(this, EventArgs.Empty);
    }
}
