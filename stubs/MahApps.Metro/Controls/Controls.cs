// Stand-in for MahApps.Metro (own code written from this project's callers): the controls the XAML uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// This class is empty. Unlike MahApps.Metro's MetroWindow, it adds no custom title bar, window
    /// commands or glow, so it acts as a plain Window.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// 开关：一个画成滑块的 ToggleButton（IsChecked、Click、Checked、Unchecked 都来自 ToggleButton）。
    /// </summary>
    public class ToggleSwitch : ToggleButton
    {
        static ToggleSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleSwitch), new FrameworkPropertyMetadata(typeof(ToggleSwitch)));
        }
    }

    /// <summary>
    /// IsActive 为 true 时显示一个转动的圆环。
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(true));

        static ProgressRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressRing), new FrameworkPropertyMetadata(typeof(ProgressRing)));
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }

    public class MetroProgressBar : ProgressBar
    {
    }

    /// <summary>
    /// 只显示选中项的 Selector；有项而未选时，加载后选第一项。
    /// </summary>
    public class FlipView : Selector
    {
        public static readonly DependencyProperty IsBannerEnabledProperty =
            DependencyProperty.Register("IsBannerEnabled", typeof(bool), typeof(FlipView), new PropertyMetadata(true));

        static FlipView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));
        }

        public FlipView()
        {
            Loaded += (s, e) =>
            {
                if (SelectedIndex < 0 && Items.Count > 0)
                    SetCurrentValue(SelectedIndexProperty, 0);
            };
        }

        public bool IsBannerEnabled
        {
            get { return (bool)GetValue(IsBannerEnabledProperty); }
            set { SetValue(IsBannerEnabledProperty, value); }
        }
    }

    public class FlipViewItem : ContentControl
    {
    }
}
