// Stand-in for the WinRT XAML runtime: reads a view file and builds its element tree by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Windows.UI;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    internal sealed class XamlContext
    {
        public object Component;
        public Dictionary<string, object> NameScope = new Dictionary<string, object>();
        public List<object> Scope = new List<object>();
        public bool SetFields;
        public string File;
    }

    internal static class XamlLoader
    {
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly string[] DefaultNamespaces =
        {
            "Windows.UI.Xaml", "Windows.UI.Xaml.Controls", "Windows.UI.Xaml.Controls.Primitives", "Windows.UI.Xaml.Media",
            "Windows.UI.Xaml.Media.Animation", "Windows.UI.Xaml.Media.Imaging", "Windows.UI.Xaml.Shapes",
            "Windows.UI.Xaml.Documents", "Windows.UI.Xaml.Data"
        };

        private static readonly Dictionary<string, string> ContentProperties = new Dictionary<string, string>
        {
            { "Panel", "Children" }, { "ContentControl", "Content" }, { "UserControl", "Content" }, { "ItemsControl", "Items" },
            { "TextBlock", "Inlines" }, { "Run", "Text" }, { "Storyboard", "Children" },
            { "MenuFlyout", "Items" }, { "Flyout", "Content" }, { "CommandBar", "PrimaryCommands" }, { "Style", "Setters" },
            { "AppBar", "Content" }
        };

        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        public static void LoadComponent(object component, Uri uri)
        {
            var path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            var file = Path.Combine(AppContext.BaseDirectory, path);
            var document = XDocument.Load(file);
            var context = new XamlContext { Component = component, SetFields = true, File = path };
            if (component is FrameworkElement element)
            {
                element.NameScope = context.NameScope;
            }
            Fill(component, document.Root, context, new List<object>());
        }

        public static DependencyObject LoadTemplate(DataTemplate template)
        {
            var outer = template.Context;
            var context = new XamlContext { Component = outer.Component, Scope = outer.Scope, File = outer.File };
            var root = Build(template.Content, context, new List<object>());
            if (root is FrameworkElement element)
            {
                element.NameScope = context.NameScope;
            }
            return root as DependencyObject;
        }

        private static object Build(XElement element, XamlContext context, List<object> ancestors)
        {
            var type = ResolveType(element.Name, element);
            var parent = ancestors.Count > 0 ? ancestors[ancestors.Count - 1] : null;
            if (type == typeof(DataTemplate))
            {
                var template = new DataTemplate();
                var scope = ancestors.AsEnumerable().Reverse().Concat(context.Scope).ToList();
                template.Content = element.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
                template.Context = new XamlContext { Component = context.Component, Scope = scope, File = context.File };
                template.InheritanceParent = parent as DependencyObject;
                return template;
            }
            var instance = Activator.CreateInstance(type, true);
            if (instance is DependencyObject d && parent is DependencyObject p)
            {
                d.InheritanceParent = p;
            }
            Fill(instance, element, context, ancestors);
            return instance;
        }

        private static void Fill(object target, XElement element, XamlContext context, List<object> ancestors)
        {
            ancestors.Add(target);
            var type = target.GetType();
            string uid = null;
            foreach (var attribute in element.Attributes().OrderBy(a => a.Name.LocalName == "Style" ? 0 : 1))
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                var ns = attribute.Name.NamespaceName;
                var name = attribute.Name.LocalName;
                if (ns == XamlNs)
                {
                    if (name == "Name")
                    {
                        RegisterName(target, attribute.Value, context);
                    }
                    else if (name == "Uid")
                    {
                        uid = attribute.Value;
                    }
                    continue;
                }
                if (ns.Length > 0 && ns != PresentationNs)
                {
                    continue;
                }
                if (target is Setter setter && name == "Property")
                {
                    setter.PropertyName = attribute.Value;
                    continue;
                }
                if (name == "Name")
                {
                    RegisterName(target, attribute.Value, context);
                }
                if (name.Contains("."))
                {
                    SetAttached(target, name, attribute.Value, element, context, ancestors);
                    continue;
                }
                var ev = type.GetEvent(name);
                if (ev != null)
                {
                    Connect(target, ev, attribute.Value, context);
                    continue;
                }
                var property = FindProperty(type, name);
                if (property == null)
                {
                    Warn(context, type.Name + " has no member " + name);
                    continue;
                }
                Assign(target, property, attribute.Value, element, context, ancestors);
            }
            foreach (var node in element.Nodes())
            {
                if (node is XText text)
                {
                    var value = text.Value.Trim();
                    if (value.Length > 0)
                    {
                        AddContent(target, value, null, context);
                    }
                    continue;
                }
                var child = node as XElement;
                if (child == null)
                {
                    continue;
                }
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    PropertyElement(target, child, dot, context, ancestors);
                }
                else
                {
                    AddContent(target, Build(child, context, ancestors), child, context);
                }
            }
            if (uid != null)
            {
                ApplyUid(target, uid);
            }
            ancestors.RemoveAt(ancestors.Count - 1);
        }

        private static void PropertyElement(object target, XElement child, int dot, XamlContext context, List<object> ancestors)
        {
            var memberName = child.Name.LocalName.Substring(dot + 1);
            var owner = ResolveType(child.Name.Namespace + child.Name.LocalName.Substring(0, dot), child);
            var values = child.Elements().Select(e => Build(e, context, ancestors)).ToList();
            var property = FindProperty(target.GetType(), memberName);
            if (property == null || !owner.IsInstanceOfType(target))
            {
                var setterMethod = owner.GetMethod("Set" + memberName, BindingFlags.Static | BindingFlags.Public);
                if (setterMethod != null && values.Count > 0)
                {
                    setterMethod.Invoke(null, new[] { target, values[0] });
                    if (values[0] is DependencyObject attached && target is DependencyObject host)
                    {
                        attached.InheritanceParent = host;
                    }
                }
                return;
            }
            var current = property.GetValue(target);
            if (current is ResourceDictionary dictionary)
            {
                dictionary.InheritanceParent = target as DependencyObject;
                var elements = child.Elements().ToList();
                for (var i = 0; i < values.Count; i++)
                {
                    dictionary[Key(elements[i], values[i])] = values[i];
                }
                return;
            }
            if (values.Count == 1 && property.CanWrite && (property.PropertyType.IsInstanceOfType(values[0]) || !(current is IEnumerable) || current is string))
            {
                SetValue(target, property, values[0]);
                return;
            }
            foreach (var value in values)
            {
                if (!TryAdd(current, value))
                {
                    Warn(context, "cannot add to " + property.Name);
                }
            }
        }

        private static object Key(XElement element, object value)
        {
            var key = element.Attribute(XName.Get("Key", XamlNs)) ?? element.Attribute(XName.Get("Name", XamlNs)) ?? element.Attribute("Name");
            if (key != null)
            {
                return key.Value;
            }
            return value is Style style && style.TargetType != null ? (object)style.TargetType : Guid.NewGuid().ToString();
        }

        private static void AddContent(object target, object value, XElement element, XamlContext context)
        {
            if (target is ResourceDictionary dictionary)
            {
                dictionary[Key(element, value)] = value;
                return;
            }
            if (value is string text)
            {
                if (target is TextBlock block)
                {
                    block.Text = text;
                    return;
                }
            }
            var property = ContentProperty(target.GetType());
            if (property == null)
            {
                Warn(context, target.GetType().Name + " has no content property");
                return;
            }
            var current = property.GetValue(target);
            if (current is IEnumerable && !(current is string) && TryAdd(current, value))
            {
                return;
            }
            SetValue(target, property, value);
        }

        private static PropertyInfo ContentProperty(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                string name;
                if (ContentProperties.TryGetValue(t.Name, out name))
                {
                    return FindProperty(type, name);
                }
            }
            return new[] { "Content", "Children", "Items", "Child" }.Select(n => FindProperty(type, n)).FirstOrDefault(p => p != null);
        }

        private static bool TryAdd(object collection, object value)
        {
            if (collection == null)
            {
                return false;
            }
            var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (add == null)
            {
                return false;
            }
            add.Invoke(collection, new[] { value });
            return true;
        }

        private static void RegisterName(object target, string name, XamlContext context)
        {
            context.NameScope[name] = target;
            if (target is FrameworkElement element)
            {
                element.Name = name;
            }
            if (!context.SetFields)
            {
                return;
            }
            for (var t = context.Component.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(name, AllInstance | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType.IsInstanceOfType(target))
                {
                    field.SetValue(context.Component, target);
                    return;
                }
            }
        }

        private static void Connect(object target, EventInfo ev, string handler, XamlContext context)
        {
            for (var t = context.Component.GetType(); t != null; t = t.BaseType)
            {
                foreach (var method in t.GetMethods(AllInstance | BindingFlags.Static | BindingFlags.DeclaredOnly).Where(m => m.Name == handler))
                {
                    var callback = method.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, method, false) : Delegate.CreateDelegate(ev.EventHandlerType, context.Component, method, false);
                    if (callback != null)
                    {
                        ev.AddEventHandler(target, callback);
                        return;
                    }
                }
            }
            Warn(context, "no handler " + handler + " for " + ev.Name);
        }

        private static void SetAttached(object target, string name, string raw, XElement element, XamlContext context, List<object> ancestors)
        {
            var dot = name.IndexOf('.');
            var owner = ResolveType(XName.Get(name.Substring(0, dot), PresentationNs), element);
            var method = owner.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public);
            if (method == null)
            {
                Warn(context, "no attached property " + name);
                return;
            }
            var parameterType = method.GetParameters()[1].ParameterType;
            var value = raw.StartsWith("{") && !raw.StartsWith("{}") ? Markup(raw, element, context, ancestors) : ConvertString(raw, parameterType, element);
            method.Invoke(null, new[] { target, Coerce(value, parameterType, element) });
        }

        private static void Assign(object target, PropertyInfo property, string raw, XElement element, XamlContext context, List<object> ancestors)
        {
            if (raw.StartsWith("{") && !raw.StartsWith("{}"))
            {
                var value = Markup(raw, element, context, ancestors);
                if (value is Binding binding && property.PropertyType != typeof(Binding))
                {
                    binding.Attach((DependencyObject)target, property);
                    return;
                }
                SetValue(target, property, value);
                return;
            }
            SetValue(target, property, ConvertString(raw.StartsWith("{}") ? raw.Substring(2) : raw, property.PropertyType, element));
        }

        internal static void SetByName(DependencyObject target, string name, object value)
        {
            var property = FindProperty(target.GetType(), name);
            if (property != null)
            {
                SetValue(target, property, value);
            }
        }

        internal static void SetValue(object target, PropertyInfo property, object value)
        {
            var type = property.PropertyType;
            value = Coerce(value, type, null);
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            {
                return;
            }
            if (property.CanWrite)
            {
                property.SetValue(target, value);
            }
        }

        private static object Coerce(object value, Type type, XElement element)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is string text)
            {
                return ConvertString(text, type, element);
            }
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(string))
            {
                return value.ToString();
            }
            if (typeof(ImageSource).IsAssignableFrom(underlying) && value is Uri uri)
            {
                return new BitmapImage(uri);
            }
            if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(decimal)))
            {
                return global::System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            }
            if (underlying.IsEnum && value is IConvertible)
            {
                return Enum.ToObject(underlying, value);
            }
            return value;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        private static object Markup(string raw, XElement element, XamlContext context, List<object> ancestors)
        {
            var body = raw.Trim().Substring(1, raw.Trim().Length - 2).Trim();
            var space = body.IndexOfAny(new[] { ' ', ',' });
            var kind = space < 0 ? body : body.Substring(0, space);
            var parts = Split(space < 0 ? string.Empty : body.Substring(space + 1));
            var named = new Dictionary<string, string>();
            var positional = new List<string>();
            foreach (var part in parts)
            {
                var eq = part.IndexOf('=');
                var brace = part.IndexOf('{');
                if (eq > 0 && (brace < 0 || eq < brace))
                {
                    named[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
                }
                else
                {
                    positional.Add(part.Trim());
                }
            }
            Func<string, object> value = s => s.StartsWith("{") ? Markup(s, element, context, ancestors) : s;
            switch (kind.Contains(":") ? kind.Substring(kind.IndexOf(':') + 1) : kind)
            {
                case "Binding":
                    var binding = new Binding();
                    string path;
                    if (named.TryGetValue("Path", out path) || positional.Count > 0)
                    {
                        binding.Path = new PropertyPath(path ?? positional[0]);
                    }
                    foreach (var pair in named.Where(p => p.Key != "Path"))
                    {
                        var property = FindProperty(typeof(Binding), pair.Key);
                        if (property != null)
                        {
                            SetValue(binding, property, Coerce(value(pair.Value), property.PropertyType, element));
                        }
                    }
                    return binding;
                case "StaticResource":
                case "ThemeResource":
                    return Lookup(positional.Count > 0 ? positional[0] : named["ResourceKey"], context, ancestors);
                case "RelativeSource":
                    var mode = positional.Count > 0 ? positional[0] : named["Mode"];
                    return new RelativeSource { Mode = (RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), mode) };
                case "Null":
                    return null;
                default:
                    Warn(context, "unsupported markup " + raw);
                    return null;
            }
        }

        private static List<string> Split(string text)
        {
            var parts = new List<string>();
            var depth = 0;
            var current = new StringBuilder();
            foreach (var c in text)
            {
                depth += c == '{' ? 1 : c == '}' ? -1 : 0;
                if (c == ',' && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            if (current.ToString().Trim().Length > 0)
            {
                parts.Add(current.ToString());
            }
            return parts;
        }

        private static object Lookup(string key, XamlContext context, List<object> ancestors)
        {
            object value;
            foreach (var scope in ancestors.AsEnumerable().Reverse().Concat(context.Scope))
            {
                var dictionary = scope as ResourceDictionary ?? (scope is FrameworkElement fe && fe.HasResources ? fe.Resources : null) ?? (scope as Application)?.Resources;
                if (dictionary != null && dictionary.TryGetLocal(key, out value))
                {
                    return value;
                }
            }
            if (Application.Current != null && Application.Current.Resources.TryGetLocal(key, out value))
            {
                return value;
            }
            if (ThemeResources.Dictionary.TryGetLocal(key, out value))
            {
                return value;
            }
            Warn(context, "resource not found: " + key);
            return null;
        }

        private static void Warn(XamlContext context, string message)
        {
            Console.Error.WriteLine("XAML " + context.File + ": " + message);
        }

        private static void ApplyUid(object target, string uid)
        {
            try
            {
                var loader = new Windows.ApplicationModel.Resources.ResourceLoader();
                foreach (var name in new[] { "Text", "Header", "Content", "PlaceholderText", "Label", "Title" })
                {
                    var property = FindProperty(target.GetType(), name);
                    var text = property != null ? loader.GetString(uid + "/" + name) : null;
                    if (!string.IsNullOrEmpty(text))
                    {
                        SetValue(target, property, text);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("XAML x:Uid " + uid + ": " + e.Message);
            }
        }

        internal static Type ResolveType(XName name, XElement context)
        {
            var ns = name.NamespaceName;
            var local = name.LocalName;
            var key = ns + "|" + local;
            Type type;
            lock (TypeCache)
            {
                if (TypeCache.TryGetValue(key, out type))
                {
                    return type;
                }
            }
            IEnumerable<string> namespaces = ns.StartsWith("using:") ? new[] { ns.Substring(6) } : ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : DefaultNamespaces;
            type = Find(namespaces, local);
            if (type == null)
            {
                foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(dll));
                    }
                    catch (Exception)
                    {
                    }
                }
                type = Find(namespaces, local);
            }
            if (type == null)
            {
                throw new InvalidOperationException("XAML type not found: " + (ns.Length > 0 ? ns + ":" : string.Empty) + local);
            }
            lock (TypeCache)
            {
                TypeCache[key] = type;
            }
            return type;
        }

        private static Type Find(IEnumerable<string> namespaces, string local)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            return namespaces.SelectMany(n => assemblies.Select(a => a.GetType(n + "." + local, false))).FirstOrDefault(t => t != null);
        }

        internal static object ConvertString(string s, Type type, XElement element)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(string) || underlying == typeof(object))
            {
                return s;
            }
            if (underlying.IsEnum)
            {
                return Enum.Parse(underlying, s.Replace(" ", string.Empty), true);
            }
            if (underlying == typeof(double) || underlying == typeof(float))
            {
                var d = s == "Auto" ? double.NaN : s == "Infinity" ? double.PositiveInfinity : double.Parse(s, CultureInfo.InvariantCulture);
                return underlying == typeof(float) ? (object)(float)d : d;
            }
            if (underlying.IsPrimitive || underlying == typeof(decimal))
            {
                return global::System.Convert.ChangeType(s, underlying, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(Thickness))
            {
                return Thickness.Parse(s);
            }
            if (underlying == typeof(GridLength))
            {
                return GridLength.Parse(s);
            }
            if (underlying == typeof(TimeSpan))
            {
                return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(Duration))
            {
                return s == "Automatic" || s == "Forever" ? new Duration() : new Duration(TimeSpan.Parse(s, CultureInfo.InvariantCulture));
            }
            if (underlying == typeof(Uri))
            {
                return new Uri(s, UriKind.RelativeOrAbsolute);
            }
            if (underlying == typeof(Color))
            {
                return ParseColor(s);
            }
            if (underlying.IsAssignableFrom(typeof(SolidColorBrush)))
            {
                return new SolidColorBrush(ParseColor(s));
            }
            if (underlying == typeof(FontFamily))
            {
                return new FontFamily(s);
            }
            if (underlying.IsAssignableFrom(typeof(BitmapImage)))
            {
                return new BitmapImage(new Uri(s.Contains("://") ? s : "ms-appx:///" + s.TrimStart('/')));
            }
            if (underlying.IsAssignableFrom(typeof(SymbolIcon)))
            {
                return new SymbolIcon((Symbol)Enum.Parse(typeof(Symbol), s, true));
            }
            if (underlying == typeof(PropertyPath))
            {
                return new PropertyPath(s);
            }
            if (underlying == typeof(Type))
            {
                var colon = s.IndexOf(':');
                var ns = colon < 0 || element == null ? element?.GetDefaultNamespace() ?? XNamespace.Get(PresentationNs) : element.GetNamespaceOfPrefix(s.Substring(0, colon));
                return ResolveType(ns + s.Substring(colon + 1), element);
            }
            var parse = underlying.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string) }, null);
            if (parse != null)
            {
                return parse.Invoke(null, new object[] { s });
            }
            var constructor = underlying.GetConstructor(new[] { typeof(string) });
            if (constructor != null)
            {
                return constructor.Invoke(new object[] { s });
            }
            throw new InvalidOperationException("XAML: cannot convert '" + s + "' to " + type.Name);
        }

        internal static Color ParseColor(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                var hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                {
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                }
                if (hex.Length == 6)
                {
                    hex = "FF" + hex;
                }
                var argb = uint.Parse(hex, NumberStyles.HexNumber);
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            var named = typeof(Colors).GetProperty(s, BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (named == null)
            {
                throw new InvalidOperationException("XAML: unknown colour " + s);
            }
            return (Color)named.GetValue(null);
        }
    }
}
