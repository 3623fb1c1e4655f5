using System;
using ELDANOR.Common;

namespace FenvoRo.Factory
{
    /// <summary>Whose timetable the scheduler timetable shows: a user, activity or room, its kind and its name.</summary>
    [Serializable]
    public class Person
    {
        public string Username { get; set; }
        public ObjectTypes objectType { get; set; }
        public string fullname { get; set; }
    }
}
