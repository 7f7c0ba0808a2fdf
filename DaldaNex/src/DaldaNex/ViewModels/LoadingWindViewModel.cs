/*
 * Drives the modal loading window through a bound percent text. The lazily created singleton
 * subscribes to Global.DownLoadProgressEvent. Progress reports, or the counted loop in
 * ShowProgress, update Percent. Reaching 100 clears the text, waits 300 ms through MyDelay and
 * hides the window by collapsing it, not closing it. EaskLoading forwards to the singleton.
 */
using DaldaNex.BaseClass;
using System;
using System.Windows;

namespace DaldaNex.ViewModels
{
    public class LoadingWindViewModel : ViewModelBase
    {
        private MyDelay myDelay = null;
        private bool isInitialized = false;
        public LoadingWindViewModel()
        {
            myDelay = new MyDelay();
            // A static event holds this instance, so it keeps receiving progress for the life of
            // the process.
            Global.DownLoadProgressEvent += DownloadProgress;
        }
        #region 属性

        private string percent = null;
        /// <summary>
        /// 百分比
        /// </summary>
        public string Percent
        {
            get { return percent; }
            set { percent = value; this.ReportPropertyChanged("Percent"); }
        }

        /// <summary>
        /// Created on first access without locking.
        /// </summary>
        private static LoadingWindViewModel instance = null;
        public static LoadingWindViewModel Call
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoadingWindViewModel();
                }
                return instance;
            }
        }

        private void DownloadProgress(int value)
        {
            try
            {
                // For example 42 becomes "42%".
                this.Percent = value.ToString() + "%";
                // At 100 or more the text is cleared before the window is hidden.
                if (value >= 100)
                {
                    this.Percent = string.Empty;
                    myDelay.Delay(300);
                    this.CloseLoading();
                }
            }
            catch (Exception ex)
            {

                Global.Log.Error("加载进度显示异常" + ex.Message);
            }
        }
        #endregion
        #region 公有方法
        public void ShowLoading()
        {
            Percent = string.Empty;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    
                    // The dialog opens on the first call, and afterwards only when the window has
                    // been collapsed; ShowDialog is modal and does not return until the window
                    // closes.
                    if(!isInitialized|| Global.LoadWin.Visibility== Visibility.Collapsed)
                    {
                        isInitialized = true;
                        Global.LoadWin.ShowDialog();
                        
                    }
                   
                }catch(Exception ex)
                {
                    Global.Log.Error("显示等待异常: "+ex.Message);
                }
            }));
        }

        /// <summary>
        /// 关闭等待
        /// </summary>
        public void CloseLoading()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    
                        // A second post queues the collapse behind the dispatcher work already
                        // pending.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Global.LoadWin.Visibility = Visibility.Collapsed;
                      }));
                   

                }
                catch (Exception ex)
                {
                    Global.Log.Error("进度隐藏异常" + ex.Message);
                }
            }));

        }
        /// <summary>
        /// 百分比显示
        /// </summary>
        /// <param name="startVal"></param>
        /// <param name="endVal"></param>
        public void ShowProgress(int startVal, int endVal)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Global.LoadWin.Visibility != Visibility.Visible)
                        Global.LoadWin.ShowDialog();
                }));
                // Steps from startVal to endVal, 30 ms each; for 90 to 100 that is 11 steps, and
                // val leaves the loop at 101.
                int val = startVal;
                for (; val <= endVal; val++)
                {
                    this.Percent = val.ToString() + "%";
                    this.myDelay.Delay(30);
                }

                // Because val ends at endVal + 1, the window closes when endVal is 99 or more; if
                // startVal exceeds endVal, val stays at startVal.
                if (val >= 100)
                {
                    this.Percent = string.Empty;
                    myDelay.Delay(300);
                    this.CloseLoading();
                }
            }
            catch (Exception ex)
            {

                Global.Log.Error("进度显示异常" + ex.Message);
            }

        }

        #endregion
    }
    #region 扩展显示方法

    /// <summary>
    /// 加载等待过程
    /// </summary>
    public class EaskLoading
    {
        public static void Show()
        {
            LoadingWindViewModel.Call.ShowLoading();
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public static void Hide()
        {
            LoadingWindViewModel.Call.CloseLoading();
        }

    }
    #endregion
}
