// Stand-in for Windows.UI.Xaml.Media.Animation (WinRT): storyboards that jump to their end values.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text.RegularExpressions;
using Windows.UI.Core;

namespace Windows.UI.Xaml.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }

        public event EventHandler<object> Completed;

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, null);
        }
    }

    public sealed class TimelineCollection : Collection<Timeline>
    {
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
    }

    public sealed class TransitionCollection
    {
    }

    public sealed class Storyboard : Timeline
    {
        private const string TargetNameKey = "Storyboard.TargetName";
        private const string TargetPropertyKey = "Storyboard.TargetProperty";
        private List<KeyValuePair<Action<object>, object>> _restore;
        private int _generation;

        public TimelineCollection Children { get; } = new TimelineCollection();

        public static string GetTargetName(Timeline element)
        {
            return element.GetAttached<string>(TargetNameKey, null);
        }

        public static void SetTargetName(Timeline element, string name)
        {
            element.SetAttached(TargetNameKey, name);
        }

        public static string GetTargetProperty(Timeline element)
        {
            return element.GetAttached<string>(TargetPropertyKey, null);
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.SetAttached(TargetPropertyKey, path);
        }

        public void Begin()
        {
            var restore = new List<KeyValuePair<Action<object>, object>>();
            foreach (var child in Children)
            {
                var animation = child as DoubleAnimation;
                var value = animation != null ? animation.To : null;
                if (value == null)
                {
                    continue;
                }
                var target = ResolveTarget(GetTargetName(child));
                var property = ResolveProperty(ref target, GetTargetProperty(child));
                var owner = target;
                restore.Add(new KeyValuePair<Action<object>, object>(v => property.SetValue(owner, v), property.GetValue(owner)));
                property.SetValue(owner, Convert.ChangeType(value.Value, property.PropertyType));
            }
            if (_restore == null)
            {
                _restore = restore;
            }
            var generation = ++_generation;
            CoreDispatcher.Main.Post(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                foreach (var child in Children)
                {
                    child.RaiseCompleted();
                }
                RaiseCompleted();
            });
        }

        public void Stop()
        {
            _generation++;
            if (_restore != null)
            {
                for (var i = _restore.Count - 1; i >= 0; i--)
                {
                    _restore[i].Key(_restore[i].Value);
                }
                _restore = null;
            }
        }

        private object ResolveTarget(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("Storyboard.TargetName is not set.");
            }
            for (var scope = InheritanceParent; scope != null; scope = scope.InheritanceParent)
            {
                if (scope is FrameworkElement owner)
                {
                    var found = owner.FindName(name);
                    if (found != null)
                    {
                        return found;
                    }
                    break;
                }
            }
            var root = Window.Current != null ? Window.Current.Content as FrameworkElement : null;
            var target = root != null ? root.FindName(name) : null;
            if (target == null)
            {
                throw new InvalidOperationException("Cannot resolve Storyboard.TargetName " + name + ".");
            }
            return target;
        }

        private static PropertyInfo ResolveProperty(ref object target, string path)
        {
            var names = new List<string>();
            foreach (Match m in Regex.Matches(path ?? "", @"\(\s*\w+\.(\w+)\s*\)|(\w+)"))
            {
                names.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            }
            if (names.Count == 0)
            {
                throw new InvalidOperationException("Storyboard.TargetProperty is not set.");
            }
            for (var i = 0; ; i++)
            {
                var property = target.GetType().GetProperty(names[i], BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    throw new InvalidOperationException("Cannot resolve TargetProperty " + path + ".");
                }
                if (i == names.Count - 1)
                {
                    return property;
                }
                target = property.GetValue(target);
                if (target == null)
                {
                    throw new InvalidOperationException("Cannot resolve TargetProperty " + path + ": " + names[i] + " is null.");
                }
            }
        }
    }
}
