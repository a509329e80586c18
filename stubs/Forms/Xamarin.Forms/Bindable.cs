// Stands in for Xamarin.Forms' object model core: BindableProperty, BindableObject, Binding and its expression
// (INotifyPropertyChanged along dotted paths, TwoWay, StringFormat), dynamic resources, and the value conversions
// that bindings, styles and dynamic resources apply (string -> Color / ImageSource, numbers, enums).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

    public sealed class BindableProperty
    {
        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            BindingPropertyChangedDelegate propertyChanged, bool attached)
        {
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            PropertyChanged = propertyChanged;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }

        /// <summary>
        /// validateValue is never called in this stub, so it never rejects a value; Xamarin.Forms
        /// calls it for each new value and throws ArgumentException when it returns false.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged, false);
        }

        /// <summary>
        /// validateValue is ignored here just as in Create, and the attached flag reaches the
        /// constructor but is not kept.
        /// </summary>
        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged, true);
        }

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding()
        {
        }

        /// <summary>
        /// converter and converterParameter are dropped here, so a bound value is never converted
        /// through them; Xamarin.Forms keeps them on the binding and runs the converter on each
        /// value in both directions.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, object converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }
    }

    // Which layer of a property a value sits in: style values lose to local ones, which lose to active triggers.
    internal enum Layer
    {
        Style = 0,
        Local = 1,
        Trigger = 2
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null);

        sealed class Slot
        {
            public readonly object[] Values = new object[3];
            public readonly bool[] Has = new bool[3];
            public readonly BindingExpression[] Bindings = new BindingExpression[3];
            public readonly string[] Keys = new string[3];
        }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();
        readonly List<BindingExpression> watchers = new List<BindingExpression>();
        object inheritedContext;
        bool registeredForResources;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (slots.TryGetValue(property, out var slot))
            {
                for (int i = 2; i >= 0; i--)
                    if (slot.Has[i]) return slot.Values[i];
            }
            if (property == BindingContextProperty) return inheritedContext;
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (!Conversions.TryConvert(value, property.ReturnType, out var converted))
                throw new ArgumentException($"Value of type {value?.GetType().Name} is not valid for {property}");
            var slot = GetSlot(property);
            slot.Keys[(int)Layer.Local] = null;
            var binding = slot.Bindings[(int)Layer.Local];
            if (binding != null && binding.Mode != BindingMode.TwoWay && binding.Mode != BindingMode.OneWayToSource)
            {
                binding.Detach();
                slot.Bindings[(int)Layer.Local] = null;
            }
            SetLayerValue(property, Layer.Local, converted, false);
        }

        /// <summary>
        /// Only a Binding works here: SetLayerBinding casts to Binding, so any other BindingBase
        /// fails with InvalidCastException, where Xamarin.Forms accepts other BindingBase kinds.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            SetLayerBinding(targetProperty, Layer.Local, binding);
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable.SetInheritedContext(value);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        // ---- internals shared by bindings, styles, triggers and dynamic resources ----

        Slot GetSlot(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var slot))
                slots[property] = slot = new Slot();
            return slot;
        }

        internal void SetLayerValue(BindableProperty property, Layer layer, object value, bool silent)
        {
            if (!Conversions.TryConvert(value, property.ReturnType, out var converted))
            {
                if (silent) return;
                throw new ArgumentException($"Value of type {value?.GetType().Name} is not valid for {property}");
            }
            var old = GetValue(property);
            var slot = GetSlot(property);
            slot.Values[(int)layer] = converted;
            slot.Has[(int)layer] = true;
            Changed(property, old, null);
        }

        internal void ClearLayerValue(BindableProperty property, Layer layer)
        {
            if (!slots.TryGetValue(property, out var slot) || !slot.Has[(int)layer]) return;
            var old = GetValue(property);
            slot.Has[(int)layer] = false;
            slot.Values[(int)layer] = null;
            Changed(property, old, null);
        }

        /// <summary>Clears a layer entirely: its value, binding and dynamic resource.</summary>
        internal void ClearLayer(BindableProperty property, Layer layer)
        {
            if (!slots.TryGetValue(property, out var slot)) return;
            slot.Bindings[(int)layer]?.Detach();
            slot.Bindings[(int)layer] = null;
            slot.Keys[(int)layer] = null;
            ClearLayerValue(property, layer);
        }

        internal void SetLayerBinding(BindableProperty property, Layer layer, BindingBase binding)
        {
            var slot = GetSlot(property);
            slot.Bindings[(int)layer]?.Detach();
            slot.Keys[(int)layer] = null;
            var expression = new BindingExpression(this, property, layer, (Binding)binding, null);
            slot.Bindings[(int)layer] = expression;
            expression.Apply(SourceFor(expression));
        }

        internal void SetLayerDynamicResource(BindableProperty property, Layer layer, string key)
        {
            var slot = GetSlot(property);
            slot.Bindings[(int)layer]?.Detach();
            slot.Bindings[(int)layer] = null;
            slot.Keys[(int)layer] = key;
            if (!registeredForResources)
            {
                registeredForResources = true;
                DynamicResources.Register(this);
            }
            if (TryFindResource(key, out var value))
                SetLayerValue(property, layer, value, true);
        }

        /// <summary>Sets a value from a style setter, a trigger setter or a visual state: bindings and dynamic
        /// resources are honoured, values that do not convert are ignored.</summary>
        internal void ApplySetterValue(BindableProperty property, Layer layer, object value)
        {
            if (value is Internals.DynamicResource dynamic)
                SetLayerDynamicResource(property, layer, dynamic.Key);
            else if (value is BindingBase binding)
                SetLayerBinding(property, layer, binding);
            else
            {
                var slot = GetSlot(property);
                slot.Bindings[(int)layer]?.Detach();
                slot.Bindings[(int)layer] = null;
                slot.Keys[(int)layer] = null;
                SetLayerValue(property, layer, value, true);
            }
        }

        internal void AddWatcher(BindingExpression watcher)
        {
            watchers.Add(watcher);
            watcher.Apply(SourceFor(watcher));
        }

        internal void RemoveWatcher(BindingExpression watcher)
        {
            watcher.Detach();
            watchers.Remove(watcher);
        }

        object SourceFor(BindingExpression expression)
        {
            if (expression.Binding.Source != null) return expression.Binding.Source;
            return expression.Property == BindingContextProperty ? inheritedContext : BindingContext;
        }

        internal void SetInheritedContext(object value)
        {
            if (ReferenceEquals(inheritedContext, value)) return;
            var old = BindingContext;
            inheritedContext = value;
            if (slots.TryGetValue(BindingContextProperty, out var slot))
            {
                foreach (var b in slot.Bindings)
                    if (b != null && b.Binding.Source == null) b.Apply(value);
            }
            Changed(BindingContextProperty, old, null);
        }

        void Changed(BindableProperty property, object old, BindingExpression from)
        {
            var now = GetValue(property);
            if (Equals(old, now)) return;
            if (property == BindingContextProperty)
            {
                foreach (var pair in slots.ToList())
                {
                    if (pair.Key == BindingContextProperty) continue;
                    foreach (var b in pair.Value.Bindings)
                        if (b != null && b.Binding.Source == null) b.Apply(now);
                }
                foreach (var w in watchers.ToList())
                    if (w.Binding.Source == null) w.Apply(now);
                OnBindingContextChanged();
            }
            if (slots.TryGetValue(property, out var slot))
            {
                foreach (var b in slot.Bindings)
                    b?.PushBack(now);
            }
            property.PropertyChanged?.Invoke(this, old, now);
            OnPropertyChanged(property.PropertyName);
        }

        internal virtual bool TryFindResource(string key, out object value)
        {
            value = null;
            var app = Application.Current;
            return app != null && app.Resources.TryGetValue(key, out value);
        }

        /// <summary>Re-reads every dynamic resource of this object (or only those with the given key).</summary>
        internal void RefreshDynamicResources(string onlyKey = null)
        {
            if (!registeredForResources) return;
            foreach (var pair in slots.ToList())
            {
                for (int layer = 0; layer < 3; layer++)
                {
                    var key = pair.Value.Keys[layer];
                    if (key == null || (onlyKey != null && key != onlyKey)) continue;
                    if (TryFindResource(key, out var value))
                        SetLayerValue(pair.Key, (Layer)layer, value, true);
                }
            }
        }

    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
            BindingMode mode = BindingMode.Default, object converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, stringFormat: stringFormat));
        }
    }

    /// <summary>A live binding: follows the source along the path (INotifyPropertyChanged at every step) and
    /// writes the value into its target layer, or hands it to a sink (data triggers).</summary>
    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly Layer layer;
        readonly Action<object, bool> sink;
        readonly string[] parts;
        readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> subscriptions =
            new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        object source;
        bool applying;
        bool detached;

        public BindingExpression(BindableObject target, BindableProperty property, Layer layer, Binding binding, Action<object, bool> sink)
        {
            this.target = target;
            Property = property;
            this.layer = layer;
            Binding = binding;
            this.sink = sink;
            var path = (binding.Path ?? ".").Trim();
            // The path is only split on dots and each step is looked up as a plain property name,
            // so an indexer step such as Items[0] finds no property and the path fails;
            // Xamarin.Forms resolves indexer steps.
            parts = path == "." || path == "" ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public Binding Binding { get; }
        public BindableProperty Property { get; }

        public BindingMode Mode =>
            Binding.Mode != BindingMode.Default ? Binding.Mode : Property?.DefaultBindingMode ?? BindingMode.OneWay;

        public void Apply(object newSource)
        {
            if (detached) return;
            source = newSource;
            Evaluate();
        }

        public void Detach()
        {
            detached = true;
            Unsubscribe();
        }

        void Unsubscribe()
        {
            foreach (var s in subscriptions) s.Key.PropertyChanged -= s.Value;
            subscriptions.Clear();
        }

        void Evaluate()
        {
            Unsubscribe();
            if (detached) return;
            object current = source;
            bool ok = source != null;
            for (int i = 0; ok && i < parts.Length; i++)
            {
                var name = parts[i];
                if (current is INotifyPropertyChanged npc && Mode != BindingMode.OneTime)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Evaluate();
                    };
                    npc.PropertyChanged += handler;
                    subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(npc, handler));
                }
                var prop = FindProperty(current.GetType(), name);
                if (prop == null || !prop.CanRead) { ok = false; break; }
                current = prop.GetValue(current);
                if (current == null && i < parts.Length - 1) ok = false;
            }
            if (sink != null)
            {
                sink(current, ok);
                return;
            }
            // Unlike Xamarin.Forms, which writes the target's current value to the source as soon
            // as a OneWayToSource binding is applied, this stub writes nothing until the target
            // value changes later and PushBack runs.
            if (Mode == BindingMode.OneWayToSource) return;
            applying = true;
            try
            {
                if (ok)
                {
                    var value = current;
                    if (!string.IsNullOrEmpty(Binding.StringFormat))
                        value = string.Format(CultureInfo.CurrentCulture, Binding.StringFormat, current);
                    target.SetLayerValue(Property, layer, value, true);
                }
                else
                    target.ClearLayerValue(Property, layer);
            }
            finally
            {
                applying = false;
            }
        }

        public void PushBack(object value)
        {
            if (applying || detached || sink != null) return;
            if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) return;
            if (parts.Length == 0 || source == null) return;
            object current = source;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
                current = FindProperty(current.GetType(), parts[i])?.GetValue(current);
            if (current == null) return;
            var prop = FindProperty(current.GetType(), parts[parts.Length - 1]);
            if (prop == null || !prop.CanWrite) return;
            if (!Conversions.TryConvert(value, prop.PropertyType, out var converted)) return;
            if (Equals(prop.GetValue(current), converted)) return;
            prop.SetValue(current, converted);
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            try
            {
                return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            }
            catch (AmbiguousMatchException)
            {
                return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);
            }
        }
    }

    /// <summary>Every object that uses a dynamic resource, so that a change to a resource dictionary reaches it.</summary>
    internal static class DynamicResources
    {
        static readonly List<WeakReference<BindableObject>> users = new List<WeakReference<BindableObject>>();

        public static void Register(BindableObject bindable)
        {
            lock (users) users.Add(new WeakReference<BindableObject>(bindable));
        }

        public static void Changed(string key)
        {
            List<BindableObject> live = new List<BindableObject>();
            lock (users)
            {
                users.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var w in users)
                    if (w.TryGetTarget(out var b)) live.Add(b);
            }
            foreach (var b in live)
                b.RefreshDynamicResources(key);
        }
    }

    internal static class Conversions
    {
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value)) return true;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (t == typeof(string))
                {
                    result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
                    return true;
                }
                if (value is string s)
                {
                    if (t == typeof(Color)) { var ok = Color.TryParse(s, out var c); result = c; return ok; }
                    if (t == typeof(ImageSource)) { result = (ImageSource)s; return true; }
                    if (t == typeof(Brush)) { var ok = Color.TryParse(s, out var c); result = new SolidColorBrush(c); return ok; }
                    if (t.IsEnum) { result = Enum.Parse(t, s, true); return true; }
                    if (t == typeof(bool)) { result = bool.Parse(s.Trim()); return true; }
                }
                if (value is Color color && t == typeof(Brush))
                {
                    result = new SolidColorBrush(color);
                    return true;
                }
                if (t.IsEnum && value is IConvertible)
                {
                    result = Enum.ToObject(t, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                {
                    result = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
                    return true;
                }
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)))
                {
                    if (m.Name != "op_Implicit" || m.ReturnType != t) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        result = m.Invoke(null, new[] { value });
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            result = null;
            return false;
        }
    }
}
