/*
 * A WPF control that shows a video icon picked by its type number and, on double-click, opens a
 * modal 1024 by 600 viewer for the stored attachment index and list. Call SetQuestionInfo before
 * any double-click, or the viewer gets index -1 and a null list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;
namespace DaldaNex.Controls
{
    public partial class NormalVideoUIControl : UserControl
    {
        public NormalVideoUIControl(int vedioType)
        {
            InitializeComponent();
            VedioType = vedioType;
        }
        public int VedioType { get; set; }
        int fileIndex = -1;//报告码里的文件索引
        List<YwQuestionAttachment> attachements;//报告码里的文件对象信息
        /// <summary>
        /// 设置视频信息
        /// </summary>
        public void SetQuestionInfo(int index, List<YwQuestionAttachment> items)
        {
            fileIndex = index;
            attachements = items;
        }
        
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Types 1 and 2 each load a different icon from Photo/IM at the application's
                // origin. Other values leave img unchanged, and a load failure is silently
                // ignored.
                if (VedioType == 1)
                    img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/IM/Video2.png"));
                else if (VedioType == 2)
                    img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/IM/mov2.png"));
            }
            catch (Exception) { }
        }
        private void UserControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewWindow win = new ViewWindow();
            win.Width = 1024;
            win.Height = 600;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Init runs before ShowDialog, which blocks until the viewer closes.
            win.Init(fileIndex, attachements);
            win.ShowDialog();
        }
    }
}
