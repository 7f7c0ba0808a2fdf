/*
 * Plain settable data for one menu entry; HasIcon is stored on its own and is not computed from
 * Icon.
 */
using System;

namespace DaldaNex.Controls
{
    public class MenuItemMetadata
    {
        public string Icon { get; set; }
        public string DisplayName { get; set; }
        public bool HasIcon { get; set; }
        public int Index { get; set; }
    }
}
