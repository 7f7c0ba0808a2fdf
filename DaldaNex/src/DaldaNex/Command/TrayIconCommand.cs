/*
 * Toggles the main window between minimized-and-hidden and normal-and-shown each time the tray
 * icon command runs, and CanExecute always returns true, so the command is always enabled.
 */
using System;
using System.Windows.Input;
using DaldaNex;
using System.Windows;
namespace DaldaNex.Command
{
    class TrayIconCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (Global.MainWindow.WindowState == WindowState.Minimized)//最小化==》正常  
            {
                // The minimize branch also hides the window, so it has to be shown again before
                // its state is set back to Normal.
                Global.MainWindow.Show();
                Global.MainWindow.WindowState = WindowState.Normal;
                Global.MainWindow.ShowInTaskbar = true;
                
            }
            else//正常===》最小化  
            {
                Global.MainWindow.WindowState = WindowState.Minimized;
                Global.MainWindow.Visibility = Visibility.Hidden;
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
