// Stands in for Xamarin.Forms Shell: Shell > ShellItem (TabBar, FlyoutItem) > ShellSection (Tab) > ShellContent, with
// XF's implicit wrapping, its attached properties (stored), Routing.RegisterRoute, and GoToAsync: "///Route" switches
// to the item/section/content with that route (closing pushed and modal pages), "route?name=value" creates the
// registered page, sets its [QueryProperty] properties (URL-decoded once) and pushes it (modal when its
// Shell.PresentationMode says Modal), ".." pops. Pages get Appearing/Disappearing as they are shown and hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Shell navigation runs on the element tree. ShellElementCollection adds children as logical
    /// children and, through IShellParent.ItemAdded, makes the first child added the current one at
    /// each level. A Shell's visible page is therefore its current item's current section's top
    /// pushed page, else that section's content page. Changes to CurrentItem, Push and Pop call
    /// Shell.Changed, which asks Application.Refresh to send Appearing and Disappearing unless a
    /// GoToAsync is under way. GoToAsync raises the batch counter while it handles its segments and
    /// refreshes once after them. Route segments that match no shell element are looked up in
    /// Routing and built with Activator.CreateInstance, so each registered type needs a public
    /// parameterless constructor.
    /// </summary>
    public static class Routing
    {
        static readonly Dictionary<string, Type> routes = new Dictionary<string, Type>();

        public static void RegisterRoute(string route, Type type)
        {
            lock (routes) routes[route] = type;
        }

        internal static Type Find(string route)
        {
            lock (routes) return routes.TryGetValue(route, out var type) ? type : null;
        }
    }

    public class ShellNavigationState
    {
        public ShellNavigationState(string location)
        {
            Original = location ?? "";
            Location = new Uri(Original, UriKind.RelativeOrAbsolute);
        }

        internal string Original { get; }
        public Uri Location { get; }

        public static implicit operator ShellNavigationState(string value) => new ShellNavigationState(value);
    }

    public class BaseShellItem : NavigableElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(BaseShellItem), null);

        static int generated;
        string route;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        /// <summary>The route given in XAML, or one made up as XF does ("D_FAULT_...").</summary>
        public string Route
        {
            get => route ?? (route = "D_FAULT_" + GetType().Name + (generated++));
            set => route = value;
        }

        internal Shell Shell
        {
            get
            {
                for (var e = Parent; e != null; e = e.Parent)
                    if (e is Shell s) return s;
                return null;
            }
        }
    }

    /// <summary>A shell collection: IList Add also takes the wrappable children XF accepts (a ShellContent in a
    /// TabBar becomes a Tab, and so on).</summary>
    public sealed class ShellElementCollection<T> : Collection<T>, IList where T : Element
    {
        readonly Element owner;
        readonly Func<object, T> wrap;

        internal ShellElementCollection(Element owner, Func<object, T> wrap)
        {
            this.owner = owner;
            this.wrap = wrap;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.AddLogicalChild(item, index);
            (owner as IShellParent)?.ItemAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.RemoveLogicalChild(item);
        }

        int IList.Add(object value)
        {
            Add(value as T ?? wrap(value));
            return Count - 1;
        }
    }

    internal interface IShellParent
    {
        void ItemAdded(Element item);
    }

    [ContentProperty("Items")]
    public class ShellItem : BaseShellItem, IShellParent
    {
        ShellSection currentItem;

        public ShellItem()
        {
            Items = new ShellElementCollection<ShellSection>(this, Wrap);
        }

        public IList<ShellSection> Items { get; }

        public ShellSection CurrentItem
        {
            get => currentItem;
            set
            {
                if (currentItem == value) return;
                currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
                Shell?.Changed();
            }
        }

        void IShellParent.ItemAdded(Element item)
        {
            if (currentItem == null) CurrentItem = (ShellSection)item;
        }

        internal static ShellSection Wrap(object value)
        {
            if (value is ShellSection section) return section;
            var tab = new Tab();
            tab.Items.Add(ShellSection.Wrap(value));
            return tab;
        }

        public static implicit operator ShellItem(ShellSection shellSection) => ShellItemOf(shellSection);
        public static implicit operator ShellItem(ShellContent shellContent) => ShellItemOf(ShellSection.Wrap(shellContent));
        public static implicit operator ShellItem(TemplatedPage page) => ShellItemOf(ShellSection.Wrap(page));

        static ShellItem ShellItemOf(ShellSection section)
        {
            var item = new ShellItem();
            item.Items.Add(section);
            return item;
        }
    }

    public class TabBar : ShellItem
    {
    }

    public class FlyoutItem : ShellItem
    {
    }

    [ContentProperty("Items")]
    public class ShellSection : BaseShellItem, IShellParent
    {
        readonly List<Page> stack = new List<Page>();
        ShellContent currentItem;

        public ShellSection()
        {
            Items = new ShellElementCollection<ShellContent>(this, Wrap);
        }

        public IList<ShellContent> Items { get; }

        public ShellContent CurrentItem
        {
            get => currentItem;
            set
            {
                if (currentItem == value) return;
                currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
                Shell?.Changed();
            }
        }

        /// <summary>The section's page and the pages pushed on it.</summary>
        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                var pages = new List<Page>();
                var root = currentItem?.Page;
                if (root != null) pages.Add(root);
                pages.AddRange(stack);
                return pages;
            }
        }

        internal Page TopPage => stack.Count > 0 ? stack[stack.Count - 1] : currentItem?.Page;

        internal void Push(Page page)
        {
            stack.Add(page);
            page.Parent = this;
            Shell?.Changed();
        }

        internal Page Pop()
        {
            if (stack.Count == 0) return null;
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            Shell?.Changed();
            Internals.Registrar.RaisePageRemoved(page);
            page.Parent = null;
            return page;
        }

        internal void PopAll()
        {
            while (stack.Count > 0) Pop();
        }

        void IShellParent.ItemAdded(Element item)
        {
            if (currentItem == null) CurrentItem = (ShellContent)item;
        }

        internal static ShellContent Wrap(object value)
        {
            if (value is ShellContent content) return content;
            if (value is TemplatedPage page) return new ShellContent { Content = page };
            throw new ArgumentException($"A {value?.GetType().Name} cannot be put in a ShellSection");
        }

        public static implicit operator ShellSection(ShellContent shellContent) => Wrap1(shellContent);
        public static implicit operator ShellSection(TemplatedPage page) => Wrap1(Wrap(page));

        static ShellSection Wrap1(ShellContent content)
        {
            var section = new ShellSection();
            section.Items.Add(content);
            return section;
        }
    }

    public class Tab : ShellSection
    {
    }

    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(ShellContent), null);
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ShellContent), null);

        Page page;

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        /// <summary>The page, made from ContentTemplate the first time it is needed.</summary>
        internal Page Page
        {
            get
            {
                if (page != null) return page;
                page = Content as Page ?? ContentTemplate?.CreateContent() as Page;
                if (page != null) AddLogicalChild(page);
                return page;
            }
        }

        public static implicit operator ShellContent(TemplatedPage page) => ShellSection.Wrap(page);
    }

    [ContentProperty("Items")]
    public class Shell : Page, IShellParent
    {
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty PresentationModeProperty = BindableProperty.CreateAttached("PresentationMode", typeof(PresentationMode), typeof(Shell), PresentationMode.Animated);
        public static new readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.CreateAttached("ForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TitleColorProperty = BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.CreateAttached("DisabledColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.CreateAttached("UnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarBackgroundColorProperty = BindableProperty.CreateAttached("TabBarBackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarForegroundColorProperty = BindableProperty.CreateAttached("TabBarForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarUnselectedColorProperty = BindableProperty.CreateAttached("TabBarUnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarTitleColorProperty = BindableProperty.CreateAttached("TabBarTitleColor", typeof(Color), typeof(Shell), Color.Default);

        ShellItem currentItem;
        int batch;

        public Shell()
        {
            Items = new ShellElementCollection<ShellItem>(this, ShellItemFrom);
        }

        public static Shell Current => Application.Current?.MainPage as Shell;

        public IList<ShellItem> Items { get; }

        public ShellItem CurrentItem
        {
            get => currentItem;
            set
            {
                if (currentItem == value) return;
                currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
                Changed();
            }
        }

        /// <summary>The page on screen: the top modal page, else the top page of the current section.</summary>
        public Page CurrentPage => Application.Current?.ModalStack.LastOrDefault() ?? VisiblePage();

        internal Page VisiblePage() => currentItem?.CurrentItem?.TopPage;

        internal void Changed()
        {
            if (batch == 0) Application.Refresh();
        }

        void IShellParent.ItemAdded(Element item)
        {
            if (currentItem == null) CurrentItem = (ShellItem)item;
        }

        static ShellItem ShellItemFrom(object value)
        {
            switch (value)
            {
                case ShellItem item: return item;
                case ShellSection section: return section;
                case ShellContent content: return content;
                case TemplatedPage page: return page;
            }
            throw new ArgumentException($"A {value?.GetType().Name} cannot be put in a Shell");
        }

        protected override bool OnBackButtonPressed()
        {
            if (VisiblePage() is Page page && page.SendBackButtonPressed()) return true;
            var section = currentItem?.CurrentItem;
            if (section != null && section.Pop() != null) return true;
            return false;
        }

        public static PresentationMode GetPresentationMode(BindableObject obj) => (PresentationMode)obj.GetValue(PresentationModeProperty);

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true);

        /// <summary>
        /// animate is ignored, the returned task is already complete, and no Navigating or
        /// Navigated event is raised, whereas Xamarin.Forms raises both on Shell and completes the
        /// task after the navigation has run.
        /// </summary>
        public Task GoToAsync(ShellNavigationState state, bool animate)
        {
            var location = state.Original;
            var query = "";
            var q = location.IndexOf('?');
            if (q >= 0)
            {
                query = location.Substring(q + 1);
                location = location.Substring(0, q);
            }
            var parameters = new List<KeyValuePair<string, string>>();
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var name = eq < 0 ? pair : pair.Substring(0, eq);
                var value = eq < 0 ? "" : pair.Substring(eq + 1);
                parameters.Add(new KeyValuePair<string, string>(name, Uri.UnescapeDataString(value)));
            }

            batch++;
            try
            {
                var absolute = location.StartsWith("//");
                var segments = location.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                var created = new List<Page>();
                for (int i = 0; i < segments.Length; i++)
                {
                    var segment = segments[i];
                    if (segment == "..")
                    {
                        if (NavigationProxy.PopModal() == null) currentItem?.CurrentItem?.Pop();
                        continue;
                    }
                    if ((absolute || i == 0) && SwitchTo(segment, absolute))
                        continue;
                    var type = Routing.Find(segment);
                    if (type == null)
                        throw new ArgumentException($"unable to figure out route for: {state.Original}", nameof(state));
                    var page = (Page)Activator.CreateInstance(type);
                    created.Add(page);
                    if (i == segments.Length - 1) ApplyQuery(page, parameters);
                    if ((GetPresentationMode(page) & PresentationMode.Modal) == PresentationMode.Modal)
                    {
                        Application.Current.ModalStack.Add(page);
                        page.Parent = Application.Current;
                    }
                    else
                        currentItem?.CurrentItem?.Push(page);
                }
            }
            finally
            {
                batch--;
            }
            Application.Refresh();
            return Task.CompletedTask;
        }

        /// <summary>Switches to the shell item, section or content with that route; for an absolute route it also
        /// closes the pages pushed and the modal pages.</summary>
        bool SwitchTo(string route, bool absolute)
        {
            foreach (var item in Items)
            {
                ShellSection section = null;
                ShellContent content = null;
                if (item.Route == route)
                    section = item.CurrentItem;
                else
                {
                    foreach (var s in item.Items)
                    {
                        if (s.Route == route) { section = s; break; }
                        content = s.Items.FirstOrDefault(c => c.Route == route);
                        if (content != null) { section = s; break; }
                    }
                    if (section == null) continue;
                }
                if (absolute)
                {
                    while (NavigationProxy.PopModal() != null)
                    {
                    }
                    section?.PopAll();
                }
                CurrentItem = item;
                if (section != null) item.CurrentItem = section;
                if (content != null) section.CurrentItem = content;
                return true;
            }
            return false;
        }

        static void ApplyQuery(Page page, List<KeyValuePair<string, string>> parameters)
        {
            foreach (var target in new object[] { page, page.BindingContext }.Where(t => t != null).Distinct())
            {
                foreach (var attribute in target.GetType().GetCustomAttributes<QueryPropertyAttribute>(true))
                {
                    foreach (var p in parameters.Where(p => p.Key == attribute.QueryId))
                    {
                        var property = BindingExpression.FindProperty(target.GetType(), attribute.Name);
                        if (property != null && property.CanWrite && Conversions.TryConvert(p.Value, property.PropertyType, out var value))
                            property.SetValue(target, value);
                    }
                }
            }
        }
    }
}
