using System;
using System.IO;

namespace DaldaNex
{
    /// <summary>
    /// Local folders under the resource root (Global.ResourceDir): avatars and received files.
    /// </summary>
    public class FolderHelper
    {
        private static string rootFolder = string.Empty;

        /// <summary>
        /// 头像文件夹，以 "\" 结尾
        /// </summary>
        public static string GetAvaterImageFolder
        {
            get { return rootFolder + "Avater\\"; }
        }

        /// <summary>
        /// 接收文件夹
        /// </summary>
        private static string AttachmentsFolder
        {
            get { return rootFolder + "Files\\"; }
        }

        public static void CreateTempRootFoler(string root)
        {
            rootFolder = root;
            CreateFolder(rootFolder);
        }

        public static void CreateAvaterFolder()
        {
            CreateFolder(GetAvaterImageFolder);
        }

        public static void CreateAttachmentsFolder()
        {
            CreateFolder(AttachmentsFolder);
        }

        /// <summary>
        /// Empties the temp folders (avatars and received files) of Global.ResourceDir; run after an
        /// update, before the folders are created again.
        /// </summary>
        public static void DeleteTempFolder()
        {
            rootFolder = Global.ResourceDir;
            DeleteFolder(GetAvaterImageFolder);
            DeleteFolder(AttachmentsFolder);
        }

        private static void CreateFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("create folder " + path + " failed,the reason is:" + ex.Message);
            }
        }

        private static void DeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("delete folder " + path + " failed,the reason is:" + ex.Message);
            }
        }
    }
}
