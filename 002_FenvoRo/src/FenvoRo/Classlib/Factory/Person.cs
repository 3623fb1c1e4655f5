/*
 * Serializable set of a person's contact and login details held in public fields, with each string
 * starting empty rather than null and the object type defaulting to Student.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ELDANOR.Common;

namespace FenvoRo.Factory
{
    /// <summary>     
    ///  Class Person   
    /// </summary>    
    [Serializable]
    public class Person
    {
        #region Variables
        public string address = "";
        public string city = "";
        public string firstname = "";
        public string fullname = "";
        public string lastName = "";
        public string mobilephone = "";
        public string place = "";
        public string postalCode = "";
        public string privatemail = "";
        public string privatePhone = "";
        public string Username = "";
        public string workPhone = "";
        /// <summary>
        /// A new Person counts as a student until the caller sets another object type.
        /// </summary>
        public ObjectTypes objectType = ObjectTypes.Student;

        #endregion

    }
}
