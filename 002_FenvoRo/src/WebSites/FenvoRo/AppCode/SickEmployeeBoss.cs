/*
 * Serializable record of a person's username, names, domain and birthday, with the birthday kept
 * as a string rather than a date.
 */
using System;

namespace FenvoRo.Searches
{
	/// <summary>
	/// Summary description for SickEmployeeBoss
	/// </summary>
	[Serializable]
	public class SickEmployeeBoss
	{
		public string Username { get; set; }
		public string Givename { get; set; }
		public string Surname { get; set; }
		public string Fullname { get; set; }
		public string BirthDay { get; set; }
		public string UserDomain { get; set; }

		public SickEmployeeBoss()
		{
		}
	}

}
