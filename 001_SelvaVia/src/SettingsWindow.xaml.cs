/*
 * Hosts the settings screens in one frame, which starts on the basic settings page. The pages are
 * built once when the window is created and reused on every switch, and the tab buttons pick a
 * page by index. Settings are bound as the data context and saved when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SelvaVia
{
	/// <summary>
	/// Interaction logic for SettingsWindow.xaml
	/// </summary>
	public partial class SettingsWindow : UWPWindow
	{
		private BasicSettingsPage bsp = new BasicSettingsPage();
		private DictSettingsPage dsp = new DictSettingsPage();
		private QuickInputPage qip = new QuickInputPage();
		private UserPage up = new UserPage();
		private About ab = new About();
		private ExtensionApp extension = new ExtensionApp();
		/// <summary>
		/// Indexed by each tab button's Tag, so the order filled in initUI must match the buttons'
		/// Tag values.
		/// </summary>
		private Page[] page_arr = new Page[6];

		public SettingsWindow()
		{
			InitializeComponent();
			this.Name = "SettingsWindow";
			initUI();
			DataContext = App.settings;
		}

		private void initUI()
		{
			page_arr[0] = bsp;
			page_arr[1] = dsp;
			page_arr[2] = qip;
			page_arr[3] = up;
			page_arr[4] = ab;
			page_arr[5] = extension;

			frame.Navigate(bsp);
		}

		private void change_page(object sender, RoutedEventArgs e)
		{
			int page_no = Convert.ToInt32((sender as Button).Tag);
			Page page = page_arr[page_no];
			frame.Navigate(page);
			// Each tab row is 40 units tall, so Tag 3 (the user page) moves the highlight border
			// to a top margin of 120 over 0.3 seconds.
			int topMargin = 40 * page_no;
			TabBorder.BeginAnimation(MarginProperty, new ThicknessAnimation(new Thickness(0, topMargin, 0, 0), TimeSpan.FromSeconds(0.3)));
		}

		private void MetroWindow_Closed(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Persists any changes made through the bound pages when the window closes.
			App.settings.Save();
		}

		private void Window_Deactivated(object sender, EventArgs e)
		{
		}

		private void SettingGuiderButton_Click(object sender, RoutedEventArgs e)
		{
			SettingGuider sg = new SettingGuider();
			App.SetOwnerWinToSettings(sg);
			sg.Show();
		}
	}
}
