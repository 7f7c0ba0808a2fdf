/*
 * Reads the installed program's path from two values under HKEY_CLASSES_ROOT, falling back from
 * the first to the second and then to an empty string. ReadFromRegistry does the typed lookup and
 * WriteToRegistry writes a value with an explicit kind. Both log any exception and return false.
 */
using Microsoft.Win32;

namespace Update
{
    using System;
    using System.Diagnostics;

    public static class RegistryHelper
    {
        /// <summary>
        /// 获取易问安装路径
        /// </summary>
        public static string InstallPath
        {
            get
            {
                string path;
                bool isSucc;
                // T is inferred as string from out path, so a value stored as any other type
                // counts as missing.
                isSucc = ReadFromRegistry(Registry.ClassesRoot, @"eAsk", "URL Protocol", out path);
                if (isSucc)
                    return path;

                isSucc = ReadFromRegistry(Registry.ClassesRoot, @"eAsk\DefaultIcon", "Defalut", out path);
                if (isSucc)
                    return path;

                // Callers get an empty string, not null, when neither value exists.
                return "";
            }
        }

        #region 读取／写入注册表
        /// <summary>
        /// 从注册表读取项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root">根</param>
        /// <param name="path">路径（HKLM/HKCU之类的根之后的路径）</param>
        /// <param name="attr">属性</param>
        /// <param name="value">值（如果op返回 true）</param>
        /// <returns>是否成功</returns>
        private static bool ReadFromRegistry<T>(RegistryKey root, string path, string attr, out T value)
        {
            // value is set before the try, so it is assigned on every return path, including after
            // an exception.
            value = default(T);
            try
            {
                // OpenSubKey opens the key read-only and returns null for a missing key, which
                // falls through to false.
                using (RegistryKey store = root.OpenSubKey(path))
                {
                    if (store != null)
                    {
                        object val = store.GetValue(attr);
                        // A missing value comes back as null, which fails the type test, so false
                        // means absent or of another type.
                        if (val is T)
                        {
                            value = (T)val;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 写入注册表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root">根</param>
        /// <param name="path">路径（HKLM/HKCU之类的根之后的路径）</param>
        /// <param name="attr">属性</param>
        /// <param name="value">值（如果op返回 true）</param>
        /// <param name="type">值类型</param>
        /// <returns></returns>
        private static bool WriteToRegistry(RegistryKey root, string path, string attr, object value, RegistryValueKind type)
        {
            try
            {
                // CreateSubKey opens the key for writing, creating it and any missing parent keys
                // first.
                using (RegistryKey store = root.CreateSubKey(path))
                {
                    if (store != null)
                    {
                        store.SetValue(attr, value, type);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ex.Message);
                return false;
            }
            return false;
        }
        #endregion
    }
}
