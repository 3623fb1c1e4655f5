using System.Collections.Generic;

namespace FenvoRo
{
    /// <summary>An entry of the control-panel menu, with the entries under it.</summary>
    public class _MenuItemType
    {
        public string Text { get; set; } = "";
        public string Url { get; set; } = "";
        public List<_MenuItemType> MenuChildren { get; set; } = new List<_MenuItemType>();
    }
}
