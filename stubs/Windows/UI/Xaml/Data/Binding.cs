// Stand-in for Windows.UI.Xaml.Data (WinRT): one-way bindings from the DataContext, converters and relative sources.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);

        object ConvertBack(object value, Type targetType, object parameter, string language);
    }

    public enum RelativeSourceMode
    {
        None = 0,
        Self = 2
    }

    public sealed class RelativeSource : DependencyObject
    {
        public RelativeSourceMode Mode { get; set; }
    }

    public class Binding : DependencyObject
    {
        public PropertyPath Path { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public RelativeSource RelativeSource { get; set; }

        internal static object Evaluate(object source, string path)
        {
            foreach (var part in (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (source == null)
                {
                    return null;
                }
                source = Member(source, part);
            }
            return source;
        }

        private static object Member(object source, string name)
        {
            if (source is IDictionary<string, object> dictionary)
            {
                object value;
                return dictionary.TryGetValue(name, out value) ? value : null;
            }
            var property = source.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(source);
            }
            var field = source.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            return field != null ? field.GetValue(source) : null;
        }

        internal void Attach(DependencyObject target, PropertyInfo property)
        {
            new BindingExpression(this, target, property).Update();
        }

        private sealed class BindingExpression
        {
            private readonly Binding _binding;
            private readonly DependencyObject _target;
            private readonly PropertyInfo _property;
            private readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();

            public BindingExpression(Binding binding, DependencyObject target, PropertyInfo property)
            {
                _binding = binding;
                _target = target;
                _property = property;
                var owner = ContextOwner();
                if (owner != null && binding.RelativeSource == null)
                {
                    owner.EffectiveDataContextChanged += Update;
                }
            }

            private FrameworkElement ContextOwner()
            {
                for (var p = _property.Name == "DataContext" ? _target.InheritanceParent : _target; p != null; p = p.InheritanceParent)
                {
                    if (p is FrameworkElement fe)
                    {
                        return fe;
                    }
                }
                return null;
            }

            private object Root()
            {
                if (_binding.RelativeSource != null && _binding.RelativeSource.Mode == RelativeSourceMode.Self)
                {
                    return _target;
                }
                var owner = ContextOwner();
                return owner != null ? owner.DataContext : null;
            }

            public void Update()
            {
                foreach (var watched in _watched)
                {
                    watched.PropertyChanged -= OnPropertyChanged;
                }
                _watched.Clear();
                var value = Root();
                var parts = _binding.Path == null ? new string[0] : _binding.Path.Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var part in parts)
                {
                    if (value == null)
                    {
                        break;
                    }
                    if (value is INotifyPropertyChanged notify)
                    {
                        notify.PropertyChanged += OnPropertyChanged;
                        _watched.Add(notify);
                    }
                    value = Member(value, part);
                }
                if (_binding.Converter != null)
                {
                    value = _binding.Converter.Convert(value, _property.PropertyType, _binding.ConverterParameter, string.Empty);
                }
                XamlLoader.SetValue(_target, _property, value);
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                Update();
            }
        }
    }
}
