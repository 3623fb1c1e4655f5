/*
 * A search box user control with a scope drop-down, a text box with a translated placeholder, an
 * autocomplete extender and hidden inputs; it passes the chosen search on through session keys
 * such as SearchObject, SearchText, SearchScope, SearchDisplayname and Precise. Page_Load sets
 * texts and client scripts on the first request and rewrites every option value as scope|page
 * path|scope list. Both click handlers reset check boxes in the page's search result control,
 * write the session keys and then call isMenuFrontPage, which redirects to the search page under
 * /loggedin/ URLs. Precise equal to 1 marks an exact pick and keeps
 * SearchOption_SelectedIndexChanged from overwriting SearchScope.
 */
using System;
using ajaxToolkit = AjaxControlToolkit;
using System.Web;
using System.Web.UI;
using ELDANOR.Data.Models;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ELDANOR.Common;

namespace FenvoRo
{
    public class SearchControls : System.Web.UI.UserControl
    {
        protected ScriptManager ScriptManager;
        public TextBox SearchText;
        public DropDownList SearchOption;
        protected Button StartSearch;
        protected Button StartSearchOnSelect;
        protected ajaxToolkit.AutoCompleteExtender SearchAutoCompleteExtender;
        protected TextBox LanguageID;
        protected HtmlInputText Login;
        protected HtmlInputText DisplayName;
        protected HtmlInputText Type;
        protected HtmlInputText SearchPrefix;

        public SearchControls()
        {
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                UserVariables uservariables = (UserVariables)Session["UserVariables"];

                // Without user variables in the session nothing is set up, so labels stay
                // untranslated and option values keep their markup form.
                if (uservariables == null)
                {
                    return;
                }

                LanguageID.Text = uservariables.LanguageID.ToString();
                StartSearch.Text = Global_asax.GetTranslationText("search");

                // An empty SearchObject shows the placeholder in the box; otherwise the last scope
                // is reselected by value, before the option values are rewritten below.
                if (Session["SearchObject"] == null || Session["SearchObject"].ToString() == "")
                {
                    SearchText.Text = Global_asax.GetTranslationText("enter_search_text");
                    SearchText.CssClass = "StartSearchStyle";
                }
                else
                {
                    string searchScope = Convert.ToString(Session["SearchScope"]);
                    SearchOption.SelectedValue = searchScope;
                    SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue.Split('|')[0].ToLower();
                    SearchText.CssClass = "";
                }

                if (SearchText.Text != Global_asax.GetTranslationText("enter_search_text"))
                {
                    SearchText.CssClass = "";
                }


                // These client handlers put the placeholder back on blur, clear it on focus, and
                // make Enter click the StartSearchOnSelect button by its rendered client ID,
                // returning false so the key's default action is cancelled.
                SearchText.Attributes.Add("onblur", "if (this.value == '') {this.className='StartSearchStyle'; this.value='" + Global_asax.GetTranslationText("enter_search_text") + "'; } ");
                SearchText.Attributes.Add("onfocus", "if (this.value == '" + Global_asax.GetTranslationText("enter_search_text") + "') {this.value='';this.className='FinalSearchStyle'; } ");
                SearchText.Attributes.Add("onkeydown", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {document.getElementById('FunctionMenu_searchcontrol_StartSearchOnSelect').click();return false;} else {return true;}} ");

                // The first pass builds a comma-separated, lowercased list of the real scopes,
                // leaving out all and autocomplete; for options depart, teacher|x and all the list
                // is "depart,teacher," with its trailing comma.
                string searchValue = "";
                string searchList = "";

                foreach (ListItem item in SearchOption.Items)
                {
                    if (item.Value.Contains("|"))
                    {
                        searchValue = item.Value.Split('|')[0];
                    }
                    else
                    {
                        searchValue = item.Value;
                    }

                    if (searchValue.ToLower() != "all" && searchValue.ToLower() != "autocomplete")
                    {
                        searchList += searchValue.ToLower() + ",";
                    }

                }

                foreach (ListItem item in SearchOption.Items)
                {
                    if (item.Value.Contains("|"))
                    {
                        searchValue = item.Value.Split('|')[0];
                    }
                    else
                    {
                        searchValue = item.Value;
                    }
                    // Labels are replaced by translated text keyed on the scope; unknown scopes
                    // keep their markup text, and the autocomplete label reflects the current
                    // SearchAutoComplete setting.
                    switch (searchValue.ToLower())
                    {
                        case "depart":
                            item.Text = Global_asax.GetTranslationText("departments");
                            break;
                        case "teacher":
                            item.Text = Global_asax.GetTranslationText("employee");
                            break;
                        case "student":
                            item.Text = Global_asax.GetTranslationText("student");
                            break;
                        case "mass":
                            item.Text = Global_asax.GetTranslationText("multiple_user");
                            break;
                        case "course":
                            item.Text = Global_asax.GetTranslationText("courses");
                            break;
                        case "boss":
                            item.Text = Global_asax.GetTranslationText("managers");
                            break;
                        case "all":
                            item.Text = Global_asax.GetTranslationText("all");
                            break;
                        case "guest":
                            item.Text = Global_asax.GetTranslationText("guest");
                            break;
                        case "autocomplete":
                            if (Convert.ToBoolean(Session["SearchAutoComplete"]))
                            {
                                item.Text = Global_asax.GetTranslationText("turn_suggestions_off");
                            }
                            else
                            {
                                item.Text = Global_asax.GetTranslationText("turn_suggestions_on");
                            }

                            break;
                    }


                    // Each value becomes scope|AppRelativeVirtualPath|list, for example
                    // teacher|~/Lending.aspx|depart,teacher, so handlers read the scope as the
                    // part before the first bar.
                    item.Value = searchValue + "|" + this.Page.AppRelativeVirtualPath + "|" + searchList;

                }

                // The extender's context key ends up as the full composite value of the selected
                // option, replacing the lowercased scope set earlier.
                SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue;
            }
        }

        /// <summary>
        /// Under a /loggedin/ URL the FromFrontPage flag is set and the browser is sent to the
        /// search page without aborting the thread; elsewhere the flag is removed and no redirect
        /// happens.
        /// </summary>
        private void isMenuFrontPage()
        {
            if (!Request.ServerVariables["URL"].ToString().ToLower().Contains("/loggedin/"))
            {
                Session.Remove("FromFrontPage");
            }
            else
            {
                Session["FromFrontPage"] = true;
                Response.Redirect("../search/default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        protected void SearchOption_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // An exact pick (Precise equal to 1, stored as a boxed int by the click handlers)
            // keeps its scope; otherwise the newly chosen scope replaces SearchScope.
            if (Session["Precise"] == null || (int)Session["Precise"] != 1)
                Session["SearchScope"] = SearchOption.SelectedValue.Split('|')[0];

            // Choosing the autocomplete option is a toggle, not a scope: the session flag flips,
            // its label is swapped and the selection is cleared, which a DropDownList then reports
            // as its first option when SelectedValue is read.
            if (SearchOption.SelectedValue.Split('|')[0].ToLower() == "autocomplete")
            {
                Session["SearchAutoComplete"] = !Convert.ToBoolean(Session["SearchAutoComplete"]);
                SearchOption.ClearSelection();

                foreach (ListItem item in SearchOption.Items)
                {
                    if (item.Value.Split('|')[0].ToLower() == "autocomplete")
                    {
                        if (Convert.ToBoolean(Session["SearchAutoComplete"]))
                        {
                            item.Text = Global_asax.GetTranslationText("turn_suggestions_off");
                        }
                        else
                        {
                            item.Text = Global_asax.GetTranslationText("turn_suggestions_on");
                        }

                    }
                }

                SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue;
            }
            else
            {
                SearchAutoCompleteExtender.ContextKey = SearchOption.SelectedValue;
            }

            if (!string.IsNullOrEmpty(SearchText.Text))
            {
                SearchText.CssClass = "";
            }
        }

        protected ContentPlaceHolder GetDisplayResult()
        {
            // Each top-level page control is searched with FindControl for DisplayResult and the
            // first hit is returned; a control with that ID that is not a ContentPlaceHolder makes
            // the cast throw, and null means none was found.
            foreach (Control ctl in Page.Controls)
            {
                ContentPlaceHolder ph = (ContentPlaceHolder)ctl.FindControl("DisplayResult");
                if (ph != null)
                    return ph;
            }
            return null;
        }

        protected Control GetSearchResultControl()
        {
            ContentPlaceHolder phDisplayResult = GetDisplayResult();
            // Returns null when either the placeholder or SearchResultCtl is missing, which the
            // callers absorb with ?. and a null check.
            return phDisplayResult == null ? null : phDisplayResult.FindControl("SearchResultCtl");
        }

        protected void StartSearch_Click(object sender, System.EventArgs e)
        {
            UserVariables uservariables = (UserVariables)Session["UserVariables"];

            if (uservariables == null)
            {
                return;
            }

            uservariables.ShowShoppingCart = false;

            // The null-conditional call yields null when no result control exists, and casting
            // null to CheckBox stays null, so the reset is skipped.
            var drillDown = (CheckBox)GetSearchResultControl()?.FindControl("DrillDown");
            if (drillDown != null)
                drillDown.Checked = false;

            var precise = (CheckBox)GetSearchResultControl()?.FindControl("Precise");
            if (precise != null)
                precise.Checked = false;

            // Text equal to the translated placeholder counts as an empty search.
            if (SearchText.Text != Global_asax.GetTranslationText("enter_search_text"))
            {
                Session["SearchObject"] = SearchText.Text;
                Session["SearchText"] = SearchText.Text;
            }
            else
            {
                Session["SearchObject"] = "";
                Session["SearchText"] = "";
            }

            // The hidden Type input carries the scope back to the browser; DisplayName is cleared
            // and Precise set to 0 so this counts as a text search, not an exact pick.
            Type.Value = SearchOption.SelectedValue.Split('|')[0];
            Session["SearchScope"] = Type.Value;
            Session["SearchDisplayname"] = "";
            Session["Precise"] = 0;
            isMenuFrontPage();
        }

        protected void StartSearchOnSelect_Click(object sender, System.EventArgs e)
        {
            UserVariables uservariables = (UserVariables)Session["UserVariables"];

            if (uservariables == null)
            {
                return;
            }

            uservariables.ShowShoppingCart = false;

            var drillDown = (CheckBox)GetSearchResultControl()?.FindControl("DrillDown");
            if (drillDown != null)
                drillDown.Checked = false;

            // A filled Login together with a filled Type marks an exact pick: the HTML-decoded
            // login becomes SearchObject, replacing the raw value written just before,
            // SearchPrefix becomes SearchText, and Precise is set to 1 with its check box ticked.
            if (!string.IsNullOrWhiteSpace(Login.Value) && !string.IsNullOrWhiteSpace(Type.Value))
            {
                Session["SearchObject"] = Login.Value;
                Session["SearchText"] = SearchPrefix.Value;
                Session["SearchObject"] = HttpUtility.HtmlDecode(Login.Value);
                Session["SearchDisplayname"] = HttpUtility.HtmlDecode(DisplayName.Value.Trim());
                Session["SearchScope"] = Type.Value;
                Session["Precise"] = 1;

                var precise = (CheckBox)GetSearchResultControl()?.FindControl("Precise");
                if (precise != null)
                    precise.Checked = true;

                isMenuFrontPage();
            }
            else
            {
                // Without an exact pick the typed text is used as in StartSearch_Click, but
                // DisplayName is still copied; if the box only holds the placeholder, nothing is
                // stored and no redirect happens.
                if (SearchText.Text != Global_asax.GetTranslationText("enter_search_text"))
                {
                    Session["SearchObject"] = SearchText.Text;
                    Session["SearchText"] = SearchText.Text;
                    Session["SearchDisplayname"] = HttpUtility.HtmlDecode(DisplayName.Value.Trim());
                    Session["SearchScope"] = SearchOption.SelectedValue.Split('|')[0];
                    Session["Precise"] = 0;
                    Type.Value = SearchOption.SelectedValue.Split('|')[0];

                    var precise = (CheckBox)GetSearchResultControl()?.FindControl("Precise");
                    if (precise != null)
                        precise.Checked = false;

                    isMenuFrontPage();
                }
            }
        }

    }
}
