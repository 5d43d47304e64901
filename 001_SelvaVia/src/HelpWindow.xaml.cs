/*
 * Help window that only loads its XAML and sets its Name.
 */
using System.Windows;

namespace SelvaVia
{
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
            Name = "HelpWindow";
        }
    }
}
