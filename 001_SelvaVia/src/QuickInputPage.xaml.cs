/*
 * Manages the text-replacement list, whose entries and on/off switch live in shared App state
 * rather than in the view model. Clicking an entry or the add button opens one popup anchored to
 * that button, and TextReplacePopOpen fills EditingKey and EditingValue for it to bind to. Saving
 * calls Edit or Add, depending on which button opened the popup. Each change saves the thesaurus
 * and then refreshes the bound list.
 */
using Ionic.Zlib;
using Newtonsoft.Json;
using RisCaptureLib;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Controls;

namespace SelvaVia
{
    /// <summary>
    /// QuickInputPage.xaml 的交互逻辑
    /// </summary>
    public class QuickInputPageViewModel : ViewModel
    {
        /// <summary>
        /// Reads and writes App.thesaurus directly, so every page that uses it sees the same
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> TextReplaceDict
        {
            get { return App.thesaurus.TextReplaceDict; }
            set { App.thesaurus.TextReplaceDict = value; }
        }


        public string EditingKey { get; set; }
        public string EditingValue { get; set; }

        public bool IsOn
        {
            set { App.settings.IsTextReplaceOn = value; }
            get { return App.settings.IsTextReplaceOn; }
        }
        
        
        public QuickInputPageViewModel()
        {
        }

        /// <summary>
        /// The dictionary raises no change events of its own, and the reference does not change.
        /// Setting null and then restoring it, with a Notify after each step, makes bound views
        /// drop their items and load them again.
        /// </summary>
        void UpdateTextReplaceList()
        {
            App.thesaurus.SaveTRD();
            var tmp = TextReplaceDict;

            TextReplaceDict = null;
            Notify("TextReplaceDict");
            TextReplaceDict = tmp;
            Notify("TextReplaceDict");
        }

        /// <summary>
        /// Must run before Save, because Edit and Add read only these two properties.
        /// </summary>
        public void TextReplacePopOpen(string k,string v)
        {
            EditingKey = k;
            EditingValue = v;
            Notify("EditingKey");
            Notify("EditingValue");
        }

        /// <summary>
        /// Removes the original key first, so a renamed key does not leave the old entry behind.
        /// An empty key or value keeps the original entry.
        /// </summary>
        public void Edit(KeyValuePair<string,string> i)
        {
            if (string.IsNullOrWhiteSpace(EditingValue) || string.IsNullOrWhiteSpace(EditingKey))
                return;
            Remove(i);
            Add();
        }

        /// <summary>
        /// A missing key is ignored by Dictionary.Remove, but the list is still saved and
        /// refreshed.
        /// </summary>
        public void Remove(KeyValuePair<string, string> i)
        {
            TextReplaceDict.Remove(i.Key);
            UpdateTextReplaceList();
        }

        public void Add()
        {
            if (string.IsNullOrWhiteSpace(EditingValue) || string.IsNullOrWhiteSpace(EditingKey))
                return;

            // The indexer overwrites an existing key instead of throwing, so adding a duplicate
            // key replaces its value.
            TextReplaceDict[EditingKey] = EditingValue;
            UpdateTextReplaceList();
        }
    }

    public partial class QuickInputPage : Page
    {
        
        private QuickInputPageViewModel vm=new QuickInputPageViewModel();
        public QuickInputPage()
        {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// Set by whichever button last opened the popup, and this flag decides whether Save edits
        /// or adds.
        /// </summary>
        bool isEdit = true;
        /// <summary>
        /// Remembers the entry being edited, so Edit can remove it by its original key even after
        /// the key was changed in the popup.
        /// </summary>
        private KeyValuePair<string, string> tmpkv { set; get; }
        private void TextReplaceButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            isEdit = true;

            // Closing the popup first lets it reopen at the new placement target when another
            // entry is clicked while it is open.
            TextReplacePop.IsOpen = false;

            var v = sender as Button;
            // Each list button's DataContext is the dictionary entry it displays.
            var kv = (KeyValuePair<string, string>)v.DataContext;
            tmpkv = kv;
            vm.TextReplacePopOpen(kv.Key, kv.Value);

            TextReplacePop.Width = v.ActualWidth;
            TextReplacePop.PlacementTarget = v;
            TextReplacePop.IsOpen = true;
            UIEditingKey.Focus();
        }

        private void TextReplacePop_CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TextReplacePop.IsOpen = false;
        }

        private void TextReplaceAddButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            isEdit = false;

            // Clears both fields so the popup starts empty instead of showing the last edited
            // entry.
            vm.TextReplacePopOpen("", "");
            TextReplacePop.IsOpen = false;


            var v = sender as Button;
            TextReplacePop.Width = v.ActualWidth;
            TextReplacePop.PlacementTarget = v;
            TextReplacePop.IsOpen = true;
            UIEditingKey.Focus();
        }

        private void TextReplaceSaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (isEdit)
            {
                vm.Edit(tmpkv);
            }
            else
            {
                vm.Add();
            }
            // The popup closes even when Add or Edit rejected blank input, and nothing is saved in
            // that case.
            TextReplacePop.IsOpen = false;
        }

        private void RemoveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.Remove((KeyValuePair<string, string>)((sender as Button).DataContext));
        }
    }
}
