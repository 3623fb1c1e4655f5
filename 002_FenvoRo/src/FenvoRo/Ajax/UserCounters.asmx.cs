using System;
using System.Linq;
using System.Web;
using System.Web.Script.Services;
using System.Web.Services;

namespace FenvoRo.UserCountWebServices
{
    /// <summary>
    /// This object contains all UserCounter information to be used in the localstorage in the browser
    /// and displayed in the counter tooltips
    /// </summary>
    public class UserCounters
    {
        /// <summary>
        /// The value of the counter
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The icon to display in the tooltip
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// The tooltip to show about the counter and what it is
        /// </summary>
        public string Tooltip { get; set; }

        /// <summary>
        /// Type is the categorization of the counter, with this it is possible
        /// to filter on which data to receive from the server
        /// </summary>
        public string Type { get; set; }
    }
}
