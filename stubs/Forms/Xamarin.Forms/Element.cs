// Stands in for Xamarin.Forms' Element tree: Parent/children with BindingContext inheritance, dynamic resources,
// ResourceDictionary, Style/Setter (implicit styles, BasedOn), DataTrigger, VisualStateManager (stored), Behavior,
// Effect, name scopes, and the Internals types (DynamicResource, IDynamicResourceHandler, INameScope, NameScope,
// Preserve, Registrar).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject, Internals.IDynamicResourceHandler
    {
        readonly List<Element> logicalChildren = new List<Element>();
        Element parent;
        IList<Effect> effects;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                parent = value;
                if (parent != null)
                    SetInheritedContext(parent.BindingContext);
                OnParentSet();
                OnAncestorChanged();
            }
        }

        public string StyleId { get; set; }

        /// <summary>The element's children in the tree, in order (what the text screen walks).</summary>
        public IReadOnlyList<Element> LogicalChildren => logicalChildren;

        public IList<Effect> Effects => effects ?? (effects = new AttachedCollection<Effect>(e => e.Element = this, e => e.Element = null));

        public void SetDynamicResource(BindableProperty property, string key)
        {
            SetLayerDynamicResource(property, Layer.Local, key);
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var scope = Internals.NameScope.GetNameScope(e);
                if (scope != null) return scope.FindByName(name);
            }
            // With no name scope on the element or on any ancestor, this stub returns null,
            // whereas Xamarin.Forms throws InvalidOperationException in that case.
            return null;
        }

        protected virtual void OnParentSet()
        {
        }

        protected virtual void OnChildAdded(Element child)
        {
        }

        protected virtual void OnChildRemoved(Element child)
        {
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in logicalChildren.ToList())
                SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        internal void AddLogicalChild(Element child, int index = -1)
        {
            if (child == null) return;
            if (index < 0 || index > logicalChildren.Count) logicalChildren.Add(child);
            else logicalChildren.Insert(index, child);
            child.Parent = this;
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !logicalChildren.Remove(child)) return;
            if (child.Parent == this) child.Parent = null;
            OnChildRemoved(child);
        }

        /// <summary>The element was moved in the tree: resources found through its ancestors may differ now.</summary>
        internal virtual void OnAncestorChanged()
        {
            RefreshDynamicResources();
            foreach (var child in logicalChildren.ToList())
                child.OnAncestorChanged();
        }

        internal override bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
                if (e is Application app)
                    return app.Resources.TryGetValue(key, out value);
            }
            return base.TryFindResource(key, out value);
        }
    }

    /// <summary>Elements that can carry a Style and reach the navigation (Page, View, Shell items).</summary>
    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty =
            BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
                propertyChanged: (b, o, n) => ((NavigableElement)b).ApplyStyles());

        readonly List<BindableProperty> styled = new List<BindableProperty>();
        Style implicitStyle;
        bool implicitLooked;

        public NavigableElement()
        {
            ApplyStyles();
        }

        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }

        /// <summary>
        /// Each read builds a new NavigationProxy, so two reads never give the same object, whereas
        /// in Xamarin.Forms this property returns the proxy stored on the element.
        /// </summary>
        public INavigation Navigation => new NavigationProxy(this);

        internal override void OnAncestorChanged()
        {
            var found = FindImplicitStyle();
            if (found != implicitStyle || !implicitLooked) ApplyStyles();
            base.OnAncestorChanged();
        }

        Style FindImplicitStyle()
        {
            var own = GetType();
            for (var t = own; t != null && t != typeof(BindableObject); t = t.BaseType)
            {
                if (TryFindResource(t.FullName, out var value) && value is Style s && (t == own || s.ApplyToDerivedTypes))
                    return s;
            }
            return null;
        }

        void ApplyStyles()
        {
            foreach (var p in styled) ClearLayer(p, Layer.Style);
            styled.Clear();
            implicitStyle = FindImplicitStyle();
            implicitLooked = true;
            Apply(implicitStyle);
            Apply(Style);
        }

        void Apply(Style style)
        {
            if (style == null) return;
            Apply(style.BasedOn);
            foreach (var setter in style.Setters)
            {
                if (setter.Property == null) continue;
                if (!styled.Contains(setter.Property)) styled.Add(setter.Property);
                ApplySetterValue(setter.Property, Layer.Style, setter.Value);
            }
        }
    }

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        ObservableCollection<ResourceDictionary> merged;

        public ICollection<ResourceDictionary> MergedDictionaries
        {
            get
            {
                if (merged == null)
                {
                    merged = new ObservableCollection<ResourceDictionary>();
                    merged.CollectionChanged += (s, e) =>
                    {
                        foreach (var d in e.NewItems?.Cast<ResourceDictionary>() ?? Enumerable.Empty<ResourceDictionary>())
                            foreach (var key in d.Keys.ToList()) DynamicResources.Changed(key);
                    };
                }
                return merged;
            }
        }

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var value)) return value;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set
            {
                values[key] = value;
                DynamicResources.Changed(key);
            }
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
            DynamicResources.Changed(key);
        }

        public void Add(Style implicitStyle)
        {
            Add(implicitStyle.TargetType.FullName, implicitStyle);
        }

        public void Add(ResourceDictionary mergedResourceDictionary)
        {
            MergedDictionaries.Add(mergedResourceDictionary);
        }

        public bool Remove(string key)
        {
            var removed = values.Remove(key);
            if (removed) DynamicResources.Changed(key);
            return removed;
        }

        public bool ContainsKey(string key) => TryGetValue(key, out _);

        public bool TryGetValue(string key, out object value)
        {
            if (values.TryGetValue(key, out value)) return true;
            if (merged != null)
            {
                for (int i = merged.Count - 1; i >= 0; i--)
                    if (merged[i].TryGetValue(key, out value)) return true;
            }
            value = null;
            return false;
        }

        public ICollection<string> Keys => values.Keys;
        public ICollection<object> Values => values.Values;
        public int Count => values.Count;
        public bool IsReadOnly => false;

        public void Clear()
        {
            var keys = values.Keys.ToList();
            values.Clear();
            foreach (var key in keys) DynamicResources.Changed(key);
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)values).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)values).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public abstract class TriggerBase : BindableObject
    {
        internal TriggerBase(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }

        internal abstract void AttachTo(BindableObject bindable);
        internal abstract void DetachFrom(BindableObject bindable);
    }

    /// <summary>Applies its setters (in the trigger layer) while the bound value equals Value.</summary>
    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        sealed class State
        {
            public BindableObject Target;
            public BindingExpression Watcher;
            public bool Active;
            public object Current;
            public bool Ok;
        }

        readonly List<State> states = new List<State>();
        readonly ObservableCollection<Setter> setters = new ObservableCollection<Setter>();
        BindingBase binding;
        object value;

        public DataTrigger(Type targetType) : base(targetType)
        {
            setters.CollectionChanged += (s, e) => Reevaluate(true);
        }

        public BindingBase Binding
        {
            get => binding;
            set
            {
                binding = value;
                foreach (var state in states) Watch(state);
            }
        }

        public object Value
        {
            get => value;
            set
            {
                this.value = value;
                Reevaluate(false);
            }
        }

        public IList<Setter> Setters => setters;

        internal override void AttachTo(BindableObject bindable)
        {
            var state = new State { Target = bindable };
            states.Add(state);
            Watch(state);
        }

        internal override void DetachFrom(BindableObject bindable)
        {
            var state = states.FirstOrDefault(s => s.Target == bindable);
            if (state == null) return;
            if (state.Watcher != null) bindable.RemoveWatcher(state.Watcher);
            Deactivate(state);
            states.Remove(state);
        }

        void Watch(State state)
        {
            if (state.Watcher != null) state.Target.RemoveWatcher(state.Watcher);
            state.Watcher = null;
            if (!(binding is Binding b)) return;
            state.Watcher = new BindingExpression(state.Target, null, Layer.Trigger, b, (v, ok) =>
            {
                state.Current = v;
                state.Ok = ok;
                Evaluate(state);
            });
            state.Target.AddWatcher(state.Watcher);
        }

        void Reevaluate(bool settersChanged)
        {
            foreach (var state in states)
            {
                if (settersChanged) Deactivate(state);
                Evaluate(state);
            }
        }

        void Evaluate(State state)
        {
            bool match = state.Ok && Matches(state.Current);
            if (match && !state.Active)
            {
                state.Active = true;
                foreach (var setter in setters)
                    if (setter.Property != null) state.Target.ApplySetterValue(setter.Property, Layer.Trigger, setter.Value);
            }
            else if (!match && state.Active)
                Deactivate(state);
        }

        void Deactivate(State state)
        {
            if (!state.Active) return;
            state.Active = false;
            foreach (var setter in setters)
                if (setter.Property != null) state.Target.ClearLayer(setter.Property, Layer.Trigger);
        }

        bool Matches(object bound)
        {
            if (bound == null || value == null) return bound == null && value == null;
            if (!Conversions.TryConvert(value, bound.GetType(), out var converted)) return false;
            return Equals(bound, converted);
        }
    }

    public static class VisualStateManager
    {
        /// <summary>
        /// Groups set here are only stored, and the default is null. Xamarin.Forms instead gives
        /// each element an empty VisualStateGroupList by default and applies a state's setters when
        /// that state is entered.
        /// </summary>
        public static readonly BindableProperty VisualStateGroupsProperty =
            BindableProperty.CreateAttached("VisualStateGroups", typeof(IList<VisualStateGroup>), typeof(VisualElement), null);

    }

    public class VisualStateGroupList : Collection<VisualStateGroup>
    {
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    [ContentProperty("Setters")]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior() : this(typeof(BindableObject))
        {
        }

        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        protected Type AssociatedType { get; }

        /// <summary>
        /// The target is not checked here. Xamarin.Forms throws InvalidOperationException when the
        /// behavior is already attached or when the bindable is not of AssociatedType. In this stub
        /// a wrong type only fails later, at the cast in Behavior&lt;T&gt;.
        /// </summary>
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    public abstract class Effect
    {
        protected Effect()
        {
        }

        public Element Element { get; internal set; }
        public string ResolveId { get; protected set; }
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId)
        {
            ResolveId = effectId;
        }
    }

    /// <summary>A list that tells its owner about items put in and taken out (children, effects, behaviors...).</summary>
    internal class AttachedCollection<T> : Collection<T>
    {
        readonly Action<T> added;
        readonly Action<T> removed;

        public AttachedCollection(Action<T> added, Action<T> removed)
        {
            this.added = added;
            this.removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added(item);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            removed(old);
            added(item);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            removed(old);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var item in old) removed(item);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.FindByName(name);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface IDynamicResourceHandler
    {
        void SetDynamicResource(BindableProperty property, string key);
    }

    /// <summary>The value of a {DynamicResource key}: in a Setter it makes the setter follow the resource.</summary>
    public class DynamicResource
    {
        public DynamicResource(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty =
            BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => names.TryGetValue(name, out var value) ? value : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }

    /// <summary>Renderer registrations ([assembly: ExportRenderer]) and the signals that a page is on screen or gone, so
    /// that the Android stand-in can create and dispose the renderers of its elements.</summary>
    public static class Registrar
    {
        static readonly Dictionary<Type, Type> renderers = new Dictionary<Type, Type>();

        public static event Action<Page> PageShown;

        /// <summary>A page taken off the navigation stack: the Android stand-in disposes the renderers of its elements.</summary>
        public static event Action<Page> PageRemoved;

        public static void RegisterRenderer(Type view, Type renderer)
        {
            lock (renderers) renderers[view] = renderer;
        }

        /// <summary>The renderer type registered for the view's type or its nearest base type, or null.</summary>
        public static Type GetRendererType(Type view)
        {
            lock (renderers)
            {
                for (var t = view; t != null; t = t.BaseType)
                    if (renderers.TryGetValue(t, out var r)) return r;
            }
            return null;
        }

        internal static void RaisePageShown(Page page) => PageShown?.Invoke(page);

        internal static void RaisePageRemoved(Page page) => PageRemoved?.Invoke(page);
    }
}
