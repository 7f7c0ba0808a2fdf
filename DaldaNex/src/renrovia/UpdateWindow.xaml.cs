/*
 * Shows a new-version prompt that is owned by the main window and centred over it, filled from the
 * URL, Version and Desc properties, which the caller must set before the window loads because they
 * are read only in Window_Loaded_1. Accepting starts update.exe from the application's base
 * directory with the URL as its argument and then ends the whole process. Declining stops the main
 * window's update checks. When IsFocused is true the update is mandatory: the cancel button is
 * hidden, and the main window is also closed before the process exits.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace DaldaNex
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
        }
        public string URL { get; set; }
        public string Version { get; set; }
        public string Desc { get; set; }
        public bool IsFocused { get; set; }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            string filePath = AppDomain.CurrentDomain.BaseDirectory;
            string exeFile = filePath + "update.exe";
            Process pros = new Process();
            pros.StartInfo.FileName = exeFile;
            // Embedded double quotes are removed and the URL is wrapped in one pair of quotes, so
            // update.exe receives it as a single argument. A null URL becomes an empty quoted
            // argument.
            pros.StartInfo.Arguments = "\"" + (URL ?? string.Empty).Replace("\"", string.Empty) + "\"";
            pros.Start();//启动程序

            if (IsFocused)
            {
                Global.MainWindow.close_with_flag(false);
            }
            this.Close();
            Environment.Exit(0);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Global.MainWindow.UpdateCheckStop();
            this.Close();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            this.Left = Global.MainWindow.Left + Global.MainWindow.Width / 2 - this.Width / 2;
            this.Top = Global.MainWindow.Top + Global.MainWindow.Height / 2 - this.Height / 2;
            
            title.Text = "检测到新版本" + Version;
            content.Text = Desc;
            if (IsFocused)
            {
                notifyText.Text = "您当前的版本过低已经无法使用,请更新软件";
                cancelBtn.Width = 0;
                cancelBtn.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {

        }
    }
}
