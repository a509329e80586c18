// Stands in for Xamarin.Forms' runtime XAML loader (Xamarin.Forms.Xaml.Extensions.LoadFromXaml): reads the
// embedded .xaml of a class (or a XAML text) and builds the tree onto an existing root object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, string>> xamlByClass = new Dictionary<Assembly, Dictionary<string, string>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            Dictionary<string, string> map;
            lock (xamlByClass)
            {
                var asm = callingType.Assembly;
                if (!xamlByClass.TryGetValue(asm, out map))
                {
                    map = new Dictionary<string, string>();
                    foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (var reader = new System.IO.StreamReader(asm.GetManifestResourceStream(name)))
                        {
                            var text = reader.ReadToEnd();
                            var cls = (string)XDocument.Parse(text).Root.Attribute(XamlBuilder.X + "Class");
                            if (cls != null)
                                map[cls] = text;
                        }
                    }
                    xamlByClass[asm] = map;
                }
            }
            if (!map.TryGetValue(callingType.FullName, out var xaml))
                throw new XamlParseException("No embedded XAML resource with x:Class=\"" + callingType.FullName + "\" in " + callingType.Assembly.GetName().Name);
            new XamlBuilder(view, callingType.Assembly).Load(xaml);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlBuilder(view, view.GetType().Assembly).Load(xaml);
            return view;
        }
    }

    // Builds one XAML document (or one DataTemplate's content) onto a root object.
    internal sealed class XamlBuilder
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        static readonly object Unset = new object();
        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Type> TypeCache = new System.Collections.Concurrent.ConcurrentDictionary<string, Type>();

        readonly object root;
        readonly Assembly assembly;
        string className;
        INameScope scope;
        HashSet<string> names = new HashSet<string>();
        List<ResourceDictionary> dictionaries = new List<ResourceDictionary>();
        List<Type> targetTypes = new List<Type>();
        List<object> ancestors = new List<object>();

        public XamlBuilder(object root, Assembly assembly)
        {
            this.root = root;
            this.assembly = assembly;
        }

        public void Load(string xaml)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            }
            catch (XmlException ex)
            {
                throw new XamlParseException("XAML error in " + root.GetType().FullName + ": " + ex.Message, ex);
            }
            var e = doc.Root;
            className = (string)e.Attribute(X + "Class") ?? root.GetType().FullName;
            var type = ResolveType(e.Name, e);
            if (!type.IsInstanceOfType(root))
                throw Fail(e, null, "the root object is a " + root.GetType().FullName + ", not a " + type.FullName);
            var bindable = root as BindableObject;
            scope = bindable == null ? new NameScope() : NameScope.GetNameScope(bindable);
            if (scope == null)
                NameScope.SetNameScope(bindable, scope = new NameScope());
            Apply(root, e, new HashSet<string>());
        }

        // ---- elements ----

        object CreateValue(XElement e)
        {
            try
            {
                if (e.Name.NamespaceName == FormsNs && e.Name.LocalName == "DynamicResource")
                    return new DynamicResource(Required(e, "Key"));
                if (e.Name.NamespaceName == FormsNs && e.Name.LocalName == "DataTemplate")
                    return CreateTemplate(e);
                var type = ResolveType(e.Name, e);
                var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                var contentName = ContentPropertyName(type);
                if (type == typeof(string) || (!e.HasElements && text.Length > 0 && (type.IsValueType || contentName == null)))
                    return Convert(text, type, e, null, null, null);
                var consumed = new HashSet<string>();
                var obj = Instantiate(type, e, consumed);
                Apply(obj, e, consumed);
                if (text.Length > 0 && !e.HasElements)
                    SetMember(obj, obj.GetType(), contentName, new List<object> { text }, e, "text content");
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(OnPlatform<>))
                    return ResolveOnPlatform(obj, type.GetGenericArguments()[0], e);
                // Markup extensions written as elements get a null service provider in this stub.
                // Xamarin.Forms passes an IServiceProvider, so an extension that needs one (for
                // example to find its target object or resolve type names) works there but may
                // fail here.
                if (obj is IMarkupExtension extension)
                    return extension.ProvideValue(null);
                return obj;
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw Fail(e, null, (ex.InnerException ?? ex).Message, ex);
            }
        }

        DataTemplate CreateTemplate(XElement e)
        {
            var content = e.Elements().ToList();
            if (content.Count != 1)
                throw Fail(e, null, "a DataTemplate needs exactly one element");
            var saved = dictionaries.ToList();
            var savedTypes = targetTypes.ToList();
            var savedAncestors = ancestors.ToList();
            return new DataTemplate(() =>
            {
                var builder = new XamlBuilder(root, assembly)
                {
                    className = className, scope = new NameScope(), dictionaries = saved.ToList(), targetTypes = savedTypes.ToList(), ancestors = savedAncestors.ToList()
                };
                var obj = builder.CreateValue(content[0]);
                if (obj is BindableObject bindable)
                    NameScope.SetNameScope(bindable, builder.scope);
                return obj;
            });
        }

        object ResolveOnPlatform(object obj, Type valueType, XElement e)
        {
            var platforms = (IEnumerable<On>)obj.GetType().GetProperty("Platforms").GetValue(obj);
            foreach (var on in platforms)
            {
                // An OnPlatform element always resolves to its Android entry in this stub, falling
                // back to Default and otherwise leaving the property unset. Xamarin.Forms instead
                // picks the entry matching Device.RuntimePlatform, the platform the app is
                // actually running on.
                if (on.Platform != null && on.Platform.Any(p => p == "Android"))
                    return on.Value is string s ? Convert(s, valueType, e, "Value", null, null) : on.Value;
            }
            if (e.Attribute("Default") != null)
                return obj.GetType().GetProperty("Default").GetValue(obj);
            return Unset;
        }

        // Creates the object; a type without a parameterless constructor (Style, DataTrigger) takes its
        // constructor's arguments from the attributes of the same names.
        object Instantiate(Type type, XElement e, HashSet<string> consumed)
        {
            try
            {
                if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null)
                    return Activator.CreateInstance(type);
                foreach (var ctor in type.GetConstructors())
                {
                    var parameters = ctor.GetParameters();
                    var attrs = parameters.Select(p => e.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None && string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (parameters.Length == 0 || attrs.Any(a => a == null))
                        continue;
                    var args = parameters.Select((p, i) => Convert(attrs[i].Value, p.ParameterType, e, attrs[i].Name.LocalName, p.Name, null)).ToArray();
                    attrs.ForEach(a => consumed.Add(a.Name.LocalName));
                    return ctor.Invoke(args);
                }
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw Fail(e, null, "cannot create " + type.FullName + ": " + (ex.InnerException ?? ex).Message, ex);
            }
            throw Fail(e, null, "cannot create " + type.FullName + ": no constructor fits");
        }

        // Applies an element's attributes and children to obj (a new object, or the existing root).
        void Apply(object obj, XElement e, HashSet<string> consumed)
        {
            foreach (var attr in e.Attributes().OrderBy(a => a.Name.LocalName == "TargetType" || a.Name.LocalName == "Property" ? 0 : 1))
            {
                if (attr.IsNamespaceDeclaration || consumed.Contains(attr.Name.LocalName) && attr.Name.Namespace == XNamespace.None)
                    continue;
                if (attr.Name.Namespace == X)
                {
                    if (attr.Name.LocalName == "Name")
                        RegisterName(obj, attr.Value, e);
                    else if (attr.Name.LocalName != "Class" && attr.Name.LocalName != "Key" && attr.Name.LocalName != "TypeArguments" && attr.Name.LocalName != "FieldModifier")
                        throw Fail(e, attr.Name.LocalName, "x:" + attr.Name.LocalName + " is not supported");
                    continue;
                }
                var name = attr.Name.LocalName;
                var dot = name.IndexOf('.');
                if (dot > 0)
                {
                    var ns = attr.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : attr.Name.Namespace;
                    var owner = ResolveType(ns + name.Substring(0, dot), e);
                    SetMember(obj, owner, name.Substring(dot + 1), new List<object> { ParseValue(attr.Value, e, name) }, e, name);
                    continue;
                }
                var ev = obj.GetType().GetEvent(name);
                if (ev != null)
                    WireEvent(obj, ev, attr.Value, e);
                else
                    SetMember(obj, obj.GetType(), name, new List<object> { ParseValue(attr.Value, e, name) }, e, name);
            }

            var targetType = obj.GetType().GetProperty("TargetType")?.GetValue(obj) as Type;
            if (targetType != null)
                targetTypes.Add(targetType);
            var dictionary = obj as ResourceDictionary;
            if (dictionary != null)
                dictionaries.Add(dictionary);
            ancestors.Add(obj);
            var content = new List<object>();
            XElement firstContent = null;
            foreach (var child in e.Elements())
            {
                var local = child.Name.LocalName;
                var dot = local.IndexOf('.');
                if (dot > 0)
                {
                    var owner = ResolveType(child.Name.Namespace + local.Substring(0, dot), child);
                    var values = child.HasElements
                        ? child.Elements().Select(CreateValue).ToList()
                        : new List<object> { child.Value.Trim() };
                    SetMember(obj, owner, local.Substring(dot + 1), values, child, local);
                }
                else if (dictionary != null)
                {
                    var value = CreateValue(child);
                    var key = (string)child.Attribute(X + "Key");
                    if (key == null && value is Style style)
                        key = style.TargetType.FullName;
                    if (key == null)
                        throw Fail(child, null, "a resource needs an x:Key");
                    dictionary.Add(key, value);
                }
                else
                {
                    firstContent = firstContent ?? child;
                    content.Add(CreateValue(child));
                }
            }
            if (content.Count > 0)
            {
                var contentName = ContentPropertyName(obj.GetType());
                if (contentName != null)
                    SetMember(obj, obj.GetType(), contentName, content, firstContent, "content");
                else if (IsCollection(obj))
                    content.ForEach(item => AddTo(obj, item, firstContent));
                else
                    throw Fail(firstContent, null, obj.GetType().FullName + " takes no content (no [ContentProperty])");
            }
            ancestors.RemoveAt(ancestors.Count - 1);
            if (dictionary != null)
                dictionaries.Remove(dictionary);
            if (targetType != null)
                targetTypes.RemoveAt(targetTypes.Count - 1);
        }

        void RegisterName(object obj, string name, XElement e)
        {
            if (!names.Add(name))
                throw Fail(e, "x:Name", "the name '" + name + "' is used twice");
            if (scope.FindByName(name) == null)
                scope.RegisterName(name, obj);
            if (obj is Element element)
                element.StyleId = name;
            else
            {
                var nameProperty = obj.GetType().GetProperty("Name");
                if (nameProperty != null && nameProperty.PropertyType == typeof(string) && nameProperty.CanWrite)
                    nameProperty.SetValue(obj, name);
            }
        }

        void WireEvent(object obj, EventInfo ev, string handler, XElement e)
        {
            var invoke = ev.EventHandlerType.GetMethod("Invoke");
            for (var t = root.GetType(); t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != handler || m.GetParameters().Length != invoke.GetParameters().Length)
                        continue;
                    var d = Delegate.CreateDelegate(ev.EventHandlerType, root, m, false);
                    if (d == null)
                        throw Fail(e, ev.Name, "the handler " + handler + " does not fit " + ev.EventHandlerType.Name);
                    ev.AddEventHandler(obj, d);
                    return;
                }
            }
            throw Fail(e, ev.Name, "no method " + handler + " on " + root.GetType().FullName);
        }

        // ---- properties ----

        // Sets property `name` (of owner: the object's own type, a base type, or an attached owner) to the values.
        void SetMember(object obj, Type owner, string name, List<object> values, XElement e, string what)
        {
            var bindable = obj as BindableObject;
            var bp = bindable != null ? FindBindableProperty(owner, name) : null;
            var pi = bp == null && owner.IsInstanceOfType(obj) ? FindProperty(obj.GetType(), name) : null;
            if (bp == null && pi == null)
                throw Fail(e, what, obj.GetType().FullName + " has no property " + (owner.IsInstanceOfType(obj) ? "" : owner.Name + ".") + name);
            var type = bp != null ? bp.ReturnType : pi.PropertyType;
            var propertyName = name;

            values = values.Where(v => v != Unset).ToList();
            if (values.Count == 0)
                return;
            var value = values[0];
            if (values.Count > 1 || !(value == null || value is string || value is BindingBase || value is DynamicResource || type.IsInstanceOfType(value) || ImplicitConversion(value.GetType(), type) != null))
            {
                var current = bp != null ? bindable.GetValue(bp) : pi.GetValue(obj);
                if (current == null || !IsCollection(current))
                    throw Fail(e, what, "cannot put " + string.Join(", ", values.Select(v => v?.GetType().Name)) + " into " + name + " (" + type.Name + ")");
                foreach (var item in values)
                    AddTo(current, item, e);
                return;
            }
            if (bp != null && value is BindingBase binding)
            {
                bindable.SetBinding(bp, binding);
                return;
            }
            if (bp != null && value is DynamicResource resource)
            {
                ((IDynamicResourceHandler)obj).SetDynamicResource(bp, resource.Key);
                return;
            }
            if (value is string s && pi != null && type == typeof(object) && name == "Value" && obj.GetType().GetProperty("Property")?.GetValue(obj) is BindableProperty setterProperty)
            {
                type = setterProperty.ReturnType;
                propertyName = setterProperty.PropertyName;
            }
            if (value is string text && type != typeof(object))
                value = Convert(text, type, e, what, propertyName, obj);
            else if (value != null && !type.IsInstanceOfType(value))
                value = ImplicitConversion(value.GetType(), type)?.Invoke(null, new[] { value }) ?? throw Fail(e, what, "a " + value.GetType().Name + " is not a " + type.Name);
            try
            {
                if (bp != null)
                    bindable.SetValue(bp, value);
                else if (pi.CanWrite)
                    pi.SetValue(obj, value);
                else
                    throw Fail(e, what, name + " is read-only");
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw Fail(e, what, "setting " + name + " failed: " + (ex.InnerException ?? ex).Message, ex);
            }
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }

        static BindableProperty FindBindableProperty(Type owner, string name)
        {
            for (var t = owner; t != null; t = t.BaseType)
            {
                var field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.GetValue(null) is BindableProperty bp)
                    return bp;
            }
            return null;
        }

        static string ContentPropertyName(Type type)
        {
            return type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
        }

        static bool IsCollection(object value)
        {
            return value is IList || ElementType(value.GetType()) != null;
        }

        static Type ElementType(Type collection)
        {
            return collection.GetInterfaces().Concat(new[] { collection })
                .FirstOrDefault(i => i.IsInterface && i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))
                ?.GetGenericArguments()[0];
        }

        void AddTo(object collection, object item, XElement e)
        {
            var elementType = ElementType(collection.GetType());
            if (elementType != null)
            {
                if (item != null && !elementType.IsInstanceOfType(item))
                    item = ImplicitConversion(item.GetType(), elementType)?.Invoke(null, new[] { item })
                        ?? throw Fail(e, null, "a " + item.GetType().Name + " cannot be added to a collection of " + elementType.Name);
                typeof(ICollection<>).MakeGenericType(elementType).GetMethod("Add").Invoke(collection, new[] { item });
            }
            else
                ((IList)collection).Add(item);
        }

        static MethodInfo ImplicitConversion(Type from, Type to)
        {
            return from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }

        // ---- markup extensions ----

        object ParseValue(string value, XElement e, string what)
        {
            if (value.StartsWith("{}"))
                return value.Substring(2);
            if (!value.StartsWith("{"))
                return value;
            if (!value.EndsWith("}"))
                throw Fail(e, what, "unclosed markup extension " + value);
            var body = value.Substring(1, value.Length - 2).Trim();
            var space = body.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            var extension = space < 0 ? body : body.Substring(0, space);
            var positional = new List<string>();
            var named = new Dictionary<string, string>();
            foreach (var part in SplitArguments(space < 0 ? "" : body.Substring(space + 1)))
            {
                var eq = TopLevelIndexOf(part, '=');
                if (eq < 0)
                    positional.Add(part);
                else
                    named[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            string First() => positional.Count > 0 ? Unquote(positional[0]) : null;
            // a quoted argument is a literal; an unquoted one may be a nested markup extension
            object Argument(string raw) => raw.StartsWith("'") ? Unquote(raw) : ParseValue(raw, e, what);
            switch (extension)
            {
                case "Binding":
                    var binding = new Binding(named.TryGetValue("Path", out var path) ? Unquote(path) : First() ?? ".");
                    foreach (var pair in named.Where(p => p.Key != "Path"))
                        SetMember(binding, typeof(Binding), pair.Key, new List<object> { Argument(pair.Value) }, e, what);
                    return binding;
                case "DynamicResource":
                    return new DynamicResource(named.TryGetValue("Key", out var dynamicKey) ? Unquote(dynamicKey) : First());
                case "StaticResource":
                    return FindResource(named.TryGetValue("Key", out var staticKey) ? Unquote(staticKey) : First(), e, what);
                case "DataTemplate":
                    return new DataTemplate(ResolveTypeName(named.TryGetValue("TypeName", out var typeName) ? Unquote(typeName) : First(), e));
                case "OnPlatform":
                    // The {OnPlatform} markup form likewise always takes the Android value, then
                    // Default, otherwise Unset. Xamarin.Forms chooses the value for the platform
                    // the app runs on.
                    if (named.TryGetValue("Android", out var android) || named.TryGetValue("Default", out android))
                        return Argument(android);
                    return Unset;
            }
            Type type = null;
            foreach (var typeName in new[] { extension + "Extension", extension })
            {
                try
                {
                    type = type ?? ResolveTypeName(typeName, e);
                }
                catch (XamlParseException)
                {
                }
            }
            // Extensions in the x: namespace, such as {x:Static}, {x:Null}, {x:Type} and
            // {x:Reference}, end up here and fail in this stub. Their names resolve through the x:
            // namespace, which only maps the primitive types listed in ResolveType, so no
            // extension type is found. Xamarin.Forms supports all four.
            if (type == null || !typeof(IMarkupExtension).IsAssignableFrom(type))
                throw Fail(e, what, "unsupported markup extension {" + extension + "}");
            var markup = Activator.CreateInstance(type);
            if (First() != null)
                SetMember(markup, type, ContentPropertyName(type) ?? throw Fail(e, what, type.Name + " takes no positional argument"), new List<object> { Argument(positional[0]) }, e, what);
            foreach (var pair in named)
                SetMember(markup, type, pair.Key, new List<object> { Argument(pair.Value) }, e, what);
            // Attribute-form markup extensions also get a null service provider in this stub.
            // Xamarin.Forms supplies one, so extensions that rely on it can behave differently
            // here.
            return ((IMarkupExtension)markup).ProvideValue(null);
        }

        static List<string> SplitArguments(string args)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            var quote = false;
            for (var i = 0; i < args.Length; i++)
            {
                var c = args[i];
                if (c == '\'')
                    quote = !quote;
                else if (!quote && c == '{')
                    depth++;
                else if (!quote && c == '}')
                    depth--;
                else if (!quote && depth == 0 && c == ',')
                {
                    parts.Add(args.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(args.Substring(start));
            return parts.Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }

        static int TopLevelIndexOf(string s, char c)
        {
            var quote = false;
            var depth = 0;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'')
                    quote = !quote;
                else if (!quote && s[i] == '{')
                    depth++;
                else if (!quote && s[i] == '}')
                    depth--;
                else if (!quote && depth == 0 && s[i] == c)
                    return i;
            }
            return -1;
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'' ? s.Substring(1, s.Length - 2) : s;
        }

        object FindResource(string key, XElement e, string what)
        {
            for (var i = dictionaries.Count - 1; i >= 0; i--)
                if (dictionaries[i].TryGetValue(key, out var value))
                    return value;
            for (var i = ancestors.Count - 1; i >= 0; i--)
                if (FindProperty(ancestors[i].GetType(), "Resources")?.GetValue(ancestors[i]) is ResourceDictionary resources && resources.TryGetValue(key, out var inherited))
                    return inherited;
            var app = Application.Current?.Resources;
            if (app != null && app.TryGetValue(key, out var found))
                return found;
            throw Fail(e, what, "StaticResource '" + key + "' not found");
        }

        // ---- types ----

        Type ResolveTypeName(string name, XElement e)
        {
            var colon = name.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(name.Substring(0, colon));
            if (ns == null)
                throw Fail(e, null, "unknown xmlns prefix in '" + name + "'");
            return ResolveType(ns + name.Substring(colon + 1), e);
        }

        Type ResolveType(XName name, XElement e)
        {
            Type[] arguments = null;
            var typeArguments = (string)e.Attribute(X + "TypeArguments");
            if (typeArguments != null && e.Name == name)
                arguments = typeArguments.Split(',').Select(a => ResolveTypeName(a.Trim(), e)).ToArray();
            var local = name.LocalName + (arguments != null ? "`" + arguments.Length : "");
            var uri = name.NamespaceName;
            Type type = null;
            if (name.Namespace == X)
            {
                var primitives = new[] { typeof(string), typeof(object), typeof(bool), typeof(int), typeof(long), typeof(double), typeof(float), typeof(char), typeof(TimeSpan) };
                type = primitives.FirstOrDefault(p => p.Name == local || (local == "Single" && p == typeof(float)));
            }
            else if (!TypeCache.TryGetValue(uri + " " + local + " " + assembly.FullName, out type))
            {
                var assemblies = new[] { assembly, typeof(BindableObject).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct().ToList();
                string[] namespaces;
                if (uri == FormsNs)
                    namespaces = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml" };
                else if (uri.StartsWith("clr-namespace:"))
                    namespaces = new[] { uri.Substring(14).Split(';')[0] };
                else if (uri == "http://xamarin.com/schemas/2020/toolkit")
                    namespaces = new[] { "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.Behaviors" };
                else if (uri == "http://dips.xamarin.ui.com")
                    namespaces = assemblies.SelectMany(a => a.GetTypes()).Select(t => t.Namespace).Where(n => n != null && n.StartsWith("DIPS.Xamarin.UI.Controls")).Distinct().ToArray();
                else
                    throw Fail(e, null, "unknown xmlns '" + uri + "'");
                type = namespaces.SelectMany(n => assemblies.Select(a => a.GetType(n + "." + local))).FirstOrDefault(t => t != null);
                if (type != null)
                    TypeCache[uri + " " + local + " " + assembly.FullName] = type;
            }
            if (type == null)
                throw Fail(e, null, "unknown type " + name.LocalName + " in xmlns '" + uri + "'");
            return arguments != null ? type.MakeGenericType(arguments) : type;
        }

        // ---- type converters (the string forms the XAML uses) ----

        object Convert(string s, Type type, XElement e, string what, string propertyName, object target)
        {
            try
            {
                var value = ConvertString(s.Trim(), Nullable.GetUnderlyingType(type) ?? type, e, propertyName, target);
                if (value != null)
                    return value;
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidCastException)
            {
            }
            throw Fail(e, what, "cannot convert '" + s + "' to " + type.Name);
        }

        object ConvertString(string s, Type type, XElement e, string propertyName, object target)
        {
            var invariant = CultureInfo.InvariantCulture;
            if (type == typeof(string) || type == typeof(object))
                return s;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(double) && propertyName == "FontSize" && Enum.GetNames(typeof(NamedSize)).Contains(s, StringComparer.OrdinalIgnoreCase))
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), s, true), target?.GetType() ?? typeof(Label));
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(s, type, invariant);
            if (type == typeof(Color))
                return ParseColor(s);
            if (typeof(Brush).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush(ParseColor(s));
            if (type == typeof(Thickness))
            {
                var n = s.Split(',').Select(p => double.Parse(p, invariant)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : (object)null;
            }
            if (type == typeof(LayoutOptions))
                return StaticMember(type, s);
            if (type == typeof(GridLength))
                return ParseGridLength(s);
            if (type == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                foreach (var part in s.Split(','))
                    rows.Add(new RowDefinition { Height = ParseGridLength(part.Trim()) });
                return rows;
            }
            if (type == typeof(ColumnDefinitionCollection))
            {
                var columns = new ColumnDefinitionCollection();
                foreach (var part in s.Split(','))
                    columns.Add(new ColumnDefinition { Width = ParseGridLength(part.Trim()) });
                return columns;
            }
            // Any string given for an ImageSource becomes a file source in this stub.
            // Xamarin.Forms' converter turns an absolute URI with a non-file scheme, such as an
            // http address, into a UriImageSource instead.
            if (type == typeof(ImageSource))
                return ImageSource.FromFile(s);
            if (type == typeof(Type))
                return ResolveTypeName(s, e);
            if (type == typeof(BindableProperty))
                return ParseBindableProperty(s, e);
            if (type.IsAssignableFrom(typeof(List<string>)))
                return s.Split(',').Select(p => p.Trim()).ToList();
            return ImplicitConversion(typeof(string), type)?.Invoke(null, new object[] { s });
        }

        BindableProperty ParseBindableProperty(string s, XElement e)
        {
            var dot = s.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveTypeName(s.Substring(0, dot), e);
                return FindBindableProperty(owner, s.Substring(dot + 1)) ?? throw Fail(e, "Property", owner.FullName + " has no attached property " + s.Substring(dot + 1));
            }
            if (targetTypes.Count == 0)
                throw Fail(e, "Property", "no TargetType to resolve '" + s + "' against");
            var targetType = targetTypes[targetTypes.Count - 1];
            return FindBindableProperty(targetType, s) ?? throw Fail(e, "Property", targetType.FullName + " has no bindable property " + s);
        }

        static Color ParseColor(string s)
        {
            if (s.StartsWith("#"))
            {
                var hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6)
                    hex = "FF" + hex;
                if (hex.Length != 8)
                    throw new FormatException();
                var v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return new Color(((v >> 16) & 0xFF) / 255.0, ((v >> 8) & 0xFF) / 255.0, (v & 0xFF) / 255.0, (v >> 24) / 255.0);
            }
            return (Color)StaticMember(typeof(Color), s);
        }

        static object StaticMember(Type type, string name)
        {
            var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(name, flags);
            if (field != null && field.FieldType == type)
                return field.GetValue(null);
            var property = type.GetProperty(name, flags);
            if (property != null && property.PropertyType == type)
                return property.GetValue(null);
            throw new FormatException();
        }

        static GridLength ParseGridLength(string s)
        {
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (s.EndsWith("*"))
                return new GridLength(s.Length == 1 ? 1 : double.Parse(s.Substring(0, s.Length - 1), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture), GridUnitType.Absolute);
        }

        // ---- helpers ----

        static string Required(XElement e, string attribute)
        {
            return (string)e.Attribute(attribute) ?? throw new XamlParseException("<" + e.Name.LocalName + "> needs " + attribute);
        }

        XamlParseException Fail(XElement e, string what, string message, Exception inner = null)
        {
            var line = e is IXmlLineInfo info && info.HasLineInfo() ? info.LineNumber : 0;
            return new XamlParseException("XAML error in " + className + ", line " + line + ", <" + e.Name.LocalName + ">" + (what != null ? " " + what : "") + ": " + message, inner);
        }
    }
}
