/*
 * Sets the request thread's formatting culture and UI culture from the language stored in the
 * session's UserVariables, before the date picker page renders. Danish maps to da-DK and English
 * maps to en-GB.
 */
using System;
using System.Globalization;
using System.Threading;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{  
    public partial class AJAX_Datepicker : ELDANORPage
    {
        public AJAX_Datepicker() : base(true)
        {
            Load += new EventHandler(this.Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // da-DK is the starting value, so any LanguageID other than Danish or English keeps
            // the Danish culture.
            CultureInfo ci = new CultureInfo("da-DK");
            // If Session["UserVariables"] is missing, the cast gives null and reading LanguageID
            // throws a NullReferenceException.
            switch (((UserVariables)Session["UserVariables"]).LanguageID)
            {
                case LanguageTypes.Danish:
                    ci = new CultureInfo("da-DK");
                    break;
                case LanguageTypes.English:
                    ci = new CultureInfo("en-GB");
                    break;
            }
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
