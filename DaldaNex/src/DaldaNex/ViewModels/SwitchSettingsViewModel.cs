/*
 * Holds feature-switch flags for the current user, fetched through Global.HttpClient.
 * GetSwitchSettings sets IsMedalSwitchOpen to true only when the list has a Medal entry whose
 * Status is "1". An empty list leaves the flag's previous value unchanged.
 */
using System;
using System.Linq;
using static DaldaNex.MyHttpClient;
using DaldaNex.Helper;

namespace DaldaNex.ViewModels
{
    public class SwitchSettingsViewModel
    {
        private static SwitchSettingsViewModel instance;
        public bool IsMedalSwitchOpen { set; get; }

        public static SwitchSettingsViewModel Call
        {
            get
            {
                if (instance == null)
                {
                    instance = new SwitchSettingsViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// 获取开关配置信息
        /// </summary>
        public void GetSwitchSettings()
        {
            var switchSettingList = Global.HttpClient.GetSwitchSettings(ConfigManager.CurrentUserName);
            if (switchSettingList.Count > 0)
            {
                var settings = switchSettingList.FirstOrDefault(it => it.ModelId == Global.ModelType.Medal);
                IsMedalSwitchOpen = settings != null && settings.Status.Equals("1");
            }
        }
    }
}
