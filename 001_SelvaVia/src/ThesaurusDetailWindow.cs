/*
 * Loads a category's thesaurus items from App.thesaurusPresenter into an editable grid and saves
 * them back with SyncUserThesaurus.
 */
using System.Collections.Generic;
using System.Windows;



namespace SelvaVia
{
    public partial class ThesaurusDetailWindow : UWPWindow
    {
        public List<ThesaurusItem> list { get; set; }

        private ThesaurusCategory Thesa { get; set; }

        public ThesaurusDetailWindow(ThesaurusCategory item)
        {
            list = App.thesaurusPresenter.GetUserThesaurusItemList(item);
            InitializeComponent();
            // The grid shows this same list instance, so edits in the grid reach the list that
            // savechange sends.
            this.itemGrid.ItemsSource = list;
            this.Title = item.thesaName;
            this.Thesa = item;
        }

        private async void savechange(object sender, RoutedEventArgs e)
        {
            // Disabling the window during the await blocks a second save until the sync returns;
            // it is re-enabled after either result.
            this.IsEnabled = false;
            if (await App.thesaurusPresenter.SyncUserThesaurus(list, Thesa))
            {
				MessageBox.Show("保存成功");
            }
            else
            {
                MessageBox.Show("保存失败");
            }
			this.IsEnabled = true;
		}
    }
}
