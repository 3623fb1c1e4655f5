/*
 * Serializable holder pairing a department's identifier with its description; both are plain
 * strings, set without any checks.
 */
using System;
using System.Web;

namespace FenvoRo.Searches
{
	/// <summary>
	/// Summary description for SickEmployeeDepartment
	/// </summary>
	[Serializable]
	public class SickEmployeeDepartment
	{
		public string DepartmentID { get; set; }
		public string Description { get; set; }

		public SickEmployeeDepartment()
		{
		}
	}
}
