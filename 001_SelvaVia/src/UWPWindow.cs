/*
 * A Window base that applies the UWPWindowStyle resource and connects the four standard system
 * window commands to the matching SystemCommands calls. This lets buttons in the style's template
 * that invoke those commands act on the window. Maximize and restore are enabled only when
 * ResizeMode allows resizing. Minimize is enabled for every mode except NoResize.
 */
using System.Windows;
using System.Windows.Input;
 
namespace SelvaVia
{
    public class UWPWindow : Window
    {
        public UWPWindow()
        {
            // FindResource throws if the key is not found, and the as cast leaves Style null if
            // the resource is not a Style.
            this.Style = this.FindResource("UWPWindowStyle") as Style;
 

            this.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow, OnCanResizeWindow));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindow, OnCanMinimizeWindow));
            // Restore shares the resize check, so a window that cannot resize offers neither
            // maximize nor restore.
            this.CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow, OnCanResizeWindow));
        }
 
        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.ResizeMode == ResizeMode.CanResize || this.ResizeMode == ResizeMode.CanResizeWithGrip);
        }
 
        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanMinimize also passes here, since only NoResize disables minimizing.
            e.CanExecute = this.ResizeMode != ResizeMode.NoResize;
        }
 
        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
 
        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }
 
        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }
 
        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }
    }
}
