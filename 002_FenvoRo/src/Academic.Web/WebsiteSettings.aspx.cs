/*
 * Shows a JSON dump of one chosen in-memory settings object inside the page. On first load a
 * dropdown is filled, with each item's value set to the ToString of WebSiteSettings,
 * AbsenceSettings and, when present, inifile, all imported statically from Global_asax. The button
 * click passes the selected value to GenerateOutput. It matches that value back against the same
 * ToString results, serializes the matched object with indentation, HTML-encodes it and puts it in
 * pre tags in a label.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using static FenvoRo.Global_asax;

namespace FenvoRo
{

    public partial class WebsiteSettings : UMSPage
    {
        /// <summary>
        /// UMS Page for indstillinger af hjemmesiden
        /// </summary>
        public WebsiteSettings() : base(true)
        {
            Load += new EventHandler(Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Filling only on the first request keeps the posted selection; refilling on postback
            // would clear the items before the click handler reads SelectedValue.
            if (!Page.IsPostBack)
            {
                populateVariablesDropdown();
            }
        }

        protected async void btnShowSettings_Click(Object sender, EventArgs e)
        {
            // SelectedItem is null when the list has no items, so nothing is shown.
            if (ddlSelectVariable.SelectedItem != null)
            {
                await GenerateOutput(ddlSelectVariable.SelectedValue);
            }
        }
        /// <summary>
        /// Genererer output for den valgte variabel
        /// </summary>
        private async Task GenerateOutput(object selectedVariable)
        {
            lblSelectedWebsite.Text = $"Showing " + HttpUtility.HtmlEncode(selectedVariable.ToString());
            // Each case compares the posted string with the object's current ToString, so a match
            // needs that string to equal what populateVariablesDropdown stored; if two objects
            // give the same string, the first case wins.
            switch (selectedVariable.ToString())
            {
                case string name when name == WebSiteSettings.ToString():
                    // The relaxed encoder leaves characters such as < and & unescaped, and the
                    // label renders Text as HTML, so HtmlEncode must wrap the JSON.
                    lblWebsiteSettings.Text = $"<pre>" + HttpUtility.HtmlEncode(JsonSerializer.Serialize(WebSiteSettings, new JsonSerializerOptions() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) + "</pre>";
                    break;
                case string name when name == AbsenceSettings.ToString():
                    lblWebsiteSettings.Text = $"<pre>" + HttpUtility.HtmlEncode(JsonSerializer.Serialize(AbsenceSettings, new JsonSerializerOptions() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) + "</pre>";
                    break;
                // The cast to object allows the null-conditional call, so a null inifile yields
                // null, which never equals the posted string.
                case string name when name == ((object)inifile)?.ToString():
                    lblWebsiteSettings.Text = $"<pre>" + HttpUtility.HtmlEncode(JsonSerializer.Serialize(inifile, new JsonSerializerOptions() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) + "</pre>";
                    break;
                case "Search Students":
                    // The list is serialized only after LoadStudents(true) completes, so the dump
                    // shows its state after that call.
                    await Search.LoadStudents(true);
                    lblWebsiteSettings.Text = $"<pre>" + HttpUtility.HtmlEncode(JsonSerializer.Serialize(Search.Students, new JsonSerializerOptions() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) + "</pre>";
                    break;
                case "Search Employees":
                    await Search.LoadEmployees(true);
                    lblWebsiteSettings.Text = $"<pre>" + HttpUtility.HtmlEncode(JsonSerializer.Serialize(Search.Employees, new JsonSerializerOptions() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) + "</pre>";
                    break;
                default:
                    // Any unmatched value ends here, for example one whose object's ToString
                    // changed after the dropdown was filled.
                    throw new Exception($"Kunne ikke finde variable: {selectedVariable.ToString()}");
            }
        }
        /// <summary>
        /// Udfylder Dropdown med variabler som kan hentes
        /// </summary>
        private void populateVariablesDropdown()
        {
            ddlSelectVariable.Items.Clear();
            ListItem li = new ListItem() { Text = $"Website settings", Value = WebSiteSettings.ToString() };
            ddlSelectVariable.Items.Add(li);
            li = new ListItem() { Text = $"Absence settings", Value = AbsenceSettings.ToString() };
            ddlSelectVariable.Items.Add(li);
            // The inifile item is added only when non-null, mirroring the null-safe case in
            // GenerateOutput.
            if ((object)inifile != null)
            {
                li = new ListItem() { Text = $"IniFile settings", Value = ((object)inifile).ToString() };
                ddlSelectVariable.Items.Add(li);
            }

        }
    }
}
