/*
 * A four-step window that records one on/off choice per step and writes them all to App.settings
 * once the last step is passed. The button handlers set or clear result at the current Index and
 * move UIFlipView's selection. The Index setter refreshes the note and the step counter. When
 * Index reaches nTab, it copies the choices into settings, calls NotifyBaseSettings and closes.
 * Closing early by button or Escape saves nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelvaVia
{
    /// <summary>
    /// SettingGuider.xaml 的交互逻辑
    /// </summary>
    public partial class SettingGuider : Window
    {
        private int index;
        public int Index
        {
            // A negative stored value reads as 0, so Index always gives a usable position.
            get { if (index < 0) return 0; else return index; }
            set
            {
                if (index < 0)
                    return;
                index = value;
                /// <summary>
                /// 若索引已经达到了Tab的数量，则保存设置
                /// </summary>
                if (value == nTab)
                {
                    // Reaching nTab (4) means every step has been seen. Result slots 0–3 map to
                    // settings in the same order as noteList, and the change is announced before
                    // the window closes.
                    App.settings.IsShowBothTCAndRM = result[0];
                    App.settings.IsMixdInput = result[1];
                    App.settings.IsAllowHanyupinyinAsInput = result[2];
                    App.settings.IsShowDictExplanation = result[3];
                    App.settings.NotifyBaseSettings();
                    Close();
                }
                else
                {
                    // For example, Index 2 shows the third note and the step text "3/4".
                    NoteText.Text = noteList[Index];
                    StepText.Text = string.Format("{0}/{1}",Index + 1, noteList.Count);
                }
            }
        }

        /// <summary>
        /// Index values below nTab are used to index noteList, so nTab must not exceed
        /// noteList.Count; both are 4 here.
        /// </summary>
        int nTab = 4;

        /// <summary>
        /// Only slots 0–3 are read when saving. The default false means any step that was never
        /// enabled is saved as off.
        /// </summary>
        bool[] result = new bool[10];

        List<string> noteList = new List<string>
        {
            "候选列表同时显示天城体和罗马转写体",
            "混合规则输入模式",
            "梵佛输入助手",
            "候选列表候选项解释"
        };

        public SettingGuider()
        {
            InitializeComponent();
            // The window is its own DataContext, so bindings in its markup resolve against its
            // properties.
            this.DataContext = this;
            // Shows the first step's text.
            Index = 0;
        }

        private void EnableButtonClick(object sender, RoutedEventArgs e)
        {
            // Marks the current step as enabled before the flip view moves to the next page.
            result[Index] = true;
            UIFlipView.SelectedIndex++;
        }

        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            // The first step has no earlier page, so its choice is kept and the view does not
            // move.
            if (Index == 0)
                return;
            // Going back clears the current step's choice; the earlier step's stored value stays
            // as it was.
            result[Index] = false;
            UIFlipView.SelectedIndex--;
        }

        private void skip(object sender, RoutedEventArgs e)
        {
            // Skipping leaves result[Index] untouched, so the step stays false unless it was
            // enabled earlier.
            UIFlipView.SelectedIndex++;
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
                Close();
        }
    }
}
