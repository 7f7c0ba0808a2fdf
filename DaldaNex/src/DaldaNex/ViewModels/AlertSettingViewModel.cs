/*
 * Keeps one lazily created instance that fetches the current user's pop-up message settings over
 * HTTP and copies each setting's status into ConfigManager by type code. The instance is created
 * on first access to Call, without locking.
 */
using System;
using System.Collections.Generic;
using DaldaNex.Helper;

namespace DaldaNex.ViewModels
{ 
    public class AlertSettingViewModel
    {
        private static AlertSettingViewModel instance;

        public static AlertSettingViewModel Call
        {
            get 
            {
                if (instance == null)
                {
                    instance = new AlertSettingViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// 根据账号获取设置
        /// </summary>
        public void GetPopWinMessageSettings()
        {
            List<MyHttpClient.PopWinMessageSettings> setting = Global.HttpClient.GetPopWinMessageSettings(ConfigManager.CurrentUserName);

            // An empty list leaves all three ConfigManager values unchanged.
            if (setting.Count > 0)
            {
                foreach (MyHttpClient.PopWinMessageSettings item in setting)
                {
                    // Type "1", "2" and "3" set TSubjectConfigName, BulletinConfigName and
                    // RedBagConfigName. Other codes are skipped, and a later item with a repeated
                    // code overwrites the earlier value.
                    if (item.Type.Equals("1"))
                    {
                        ConfigManager.TSubjectConfigName = item.Status; 
                    }
                    if (item.Type.Equals("2"))
                    {
                        ConfigManager.BulletinConfigName = item.Status;
                    }
                    if (item.Type.Equals("3"))
                    {
                        ConfigManager.RedBagConfigName = item.Status;
                    }
                    
                }
            }
        }


    }
}
