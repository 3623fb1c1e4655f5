/*
 * Serializable student record that extends Person with an internship category code and a
 * Skolekode, both held as strings.
 */
using System;

namespace FenvoRo.Searches
{
    /// <summary>
    /// Summary description for Student
    /// </summary>
    [Serializable]
    public class Student : FenvoRo.Searches.Person
    {
        public string Internship_CategoryCode { get; set; }
        public string Skolekode { get; set; }

        public Student()
        {
        }
    }
}
