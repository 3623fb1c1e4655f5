/*
 * Serializable record identifying a room by number, name and string ID, together with the integer
 * SkemaBrikkerAdminServers_ID.
 */
using System;

namespace FenvoRo.Searches
{
    /// <summary>
    /// Summary description for Room
    /// </summary>
    [Serializable]
    public class Room
    {
        public string RoomNumber { get; set; }
        public string RoomName { get; set; }
        public string RoomID { get; set; }
        public int SkemaBrikkerAdminServers_ID { get; set; }
    }
}
