// Stand-in for MahApps.Metro 1.x ThemeManager (accents and app themes as resource dictionaries), on plain WPF.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, Uri resourceAddress)
        {
            Name = name;
            Resources = resourceAddress == null ? null : new ResourceDictionary { Source = resourceAddress };
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public class AppTheme : Accent
    {
        public AppTheme(string name, Uri resourceAddress) : base(name, resourceAddress)
        {
        }
    }

    public static class ThemeManager
    {
        private static readonly Dictionary<string, Uri> _styles = new Dictionary<string, Uri>();
        private static ResourceDictionary[] _applied = new ResourceDictionary[0];

        public static void AddAccent(string name, Uri resourceAddress)
        {
            _styles[name] = resourceAddress;
        }

        public static Accent GetAccent(string name)
        {
            return _styles.TryGetValue(name, out var address) ? new Accent(name, address) : null;
        }

        // No theme dictionaries ship with the stand-in: a theme is its name, plus a dictionary only when one was added under that name.
        public static AppTheme GetAppTheme(string name)
        {
            _styles.TryGetValue(name, out var address);
            return new AppTheme(name, address);
        }

        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newTheme)
        {
            var merged = app.Resources.MergedDictionaries;
            foreach (var dictionary in _applied)
            {
                merged.Remove(dictionary);
            }
            _applied = new[] { newTheme?.Resources, newAccent?.Resources }.Where(d => d != null).ToArray();
            foreach (var dictionary in _applied)
            {
                merged.Add(dictionary);
            }
        }
    }
}
