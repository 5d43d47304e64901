using System.Windows.Media;

namespace SelvaVia.resource
{
    /// <summary>
    /// An accent colour offered in the settings: its ThemeManager name and its brush.
    /// </summary>
    public class AccentColorMenuData
    {
        public string Name { get; set; }
        public Brush ColorBrush { get; set; }
    }
}
