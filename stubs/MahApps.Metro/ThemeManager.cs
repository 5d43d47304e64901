// Stand-in for MahApps.Metro (own code written from this project's callers): accents, themes, ChangeAppStyle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, ResourceDictionary resources)
        {
            Name = name;
            Resources = resources;
        }

        public string Name { get; private set; }
        public ResourceDictionary Resources { get; private set; }
    }

    public class AppTheme : Accent
    {
        public AppTheme(string name, ResourceDictionary resources) : base(name, resources)
        {
        }
    }

    public static class ThemeManager
    {
        static readonly string[] accentColors =
        {
            "Red=#FFE51400", "Green=#FF60A917", "Blue=#FF119EDA", "Purple=#FF6459DF", "Orange=#FFFA6800",
            "Lime=#FFA4C400", "Emerald=#FF008A00", "Teal=#FF00ABA9", "Cyan=#FF1BA1E2", "Cobalt=#FF0050EF",
            "Indigo=#FF6A00FF", "Violet=#FFAA00FF", "Pink=#FFF472D0", "Magenta=#FFD80073", "Crimson=#FFA20025",
            "Amber=#FFF0A30A", "Yellow=#FFFEDE06", "Brown=#FF825A2C", "Olive=#FF6D8764", "Steel=#FF647687",
            "Mauve=#FF76608A", "Taupe=#FF87794E", "Sienna=#FFA0522D"
        };

        static readonly List<Accent> accents = accentColors.Select(s => s.Split('=')).Select(p =>
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(p[1]));
            brush.Freeze();
            // Each accent holds only AccentColorBrush, while MahApps.Metro's accent dictionaries
            // also define keys such as AccentColor and HighlightColor.
            var resources = new ResourceDictionary();
            resources["AccentColorBrush"] = brush;
            return new Accent(p[0], resources);
        }).ToList();

        /// <summary>
        /// Only BaseLight exists, so GetAppTheme("BaseDark") gives null here, unlike MahApps.Metro,
        /// which also has BaseDark.
        /// </summary>
        static readonly List<AppTheme> appThemes = new List<AppTheme> { new AppTheme("BaseLight", new ResourceDictionary()) };

        public static IEnumerable<Accent> Accents
        {
            get { return accents; }
        }

        public static AppTheme GetAppTheme(string appThemeName)
        {
            return appThemes.FirstOrDefault(t => string.Equals(t.Name, appThemeName, StringComparison.OrdinalIgnoreCase));
        }

        public static Accent GetAccent(string accentName)
        {
            return accents.FirstOrDefault(a => string.Equals(a.Name, accentName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 把应用资源里原有的强调色和主题换成新的；accent 或 theme 为 null 时抛出异常。
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newTheme)
        {
            var merged = app.Resources.MergedDictionaries;
            var newDicts = new[] { newAccent.Resources, newTheme.Resources };
            foreach (var d in merged.Where(d => accents.Any(a => a.Resources == d) || appThemes.Any(t => t.Resources == d)).ToList())
                merged.Remove(d);
            foreach (var d in newDicts)
                merged.Add(d);
        }
    }
}
