using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DaldaNex
{
    /// <summary>
    /// 系统热键注册（截图热键）
    /// </summary>
    public class HotKey
    {
        /// <summary>
        /// Modifier flags of RegisterHotKey: Alt = 1, Ctrl = 2.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            Ctrl = 2,
            CtrlAndAlt = 3
        }

        /// <summary>
        /// WM_HOTKEY with the given id is then posted to the window of hWnd.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
