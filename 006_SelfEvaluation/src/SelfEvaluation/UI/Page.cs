/*
 * Extension helpers shared by pages and master pages for the app's root path, the current page's
 * file name, the evaluation title and an error list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

public static class PageExtensions
{
    public static string WebRoot(this MasterPage masterPage)
    {
        // Trailing slashes are trimmed so callers can append "/path": "/" gives "" and "/app/"
        // gives "/app".
        return masterPage.Request.ApplicationPath.TrimEnd(new[] { '/' });
    }

    public static string WebRoot(this Page page)
    {
        return page.Request.ApplicationPath.TrimEnd(new[] { '/' });
    }

    public static string PageName(this MasterPage masterPage)
    {
        var pathToFile = masterPage.Page.Request.Url.AbsolutePath;
        var fileInfo = new FileInfo(pathToFile);
        return fileInfo.Name;
    }

    public static string PageName(this Page page)
    {
        // FileInfo is used only to take the last path segment, e.g. "/app/Admin/Preview.aspx"
        // gives "Preview.aspx".
        var pathToFile = page.Request.Url.AbsolutePath;
        var fileInfo = new FileInfo(pathToFile);
        return fileInfo.Name;
    }

    public static string EvaluationTitle(this Page page, int? evaluationYear)
    {
        string tmp = string.Empty;

        tmp = global::SelfEvaluation.Configuration.SystemSettings.Current.ResponsePageTitle;

        tmp = tmp.Replace("{year}", evaluationYear.ToString());
        // For year 2024, {year} becomes "2024" and {academicyear} becomes "2023 - 2024"; a null
        // year gives "" and " - ".
        tmp = tmp.Replace("{academicyear}", ((evaluationYear - 1).ToString() + " - " + evaluationYear.ToString()));
        
        return tmp;
    }


    public static void FlashErrors(this Page page, Panel flashPanel, List<string> errors)
    {
        flashPanel.Controls.Clear();
        foreach (string error in errors)
        {
            var lit = new Literal();
            lit.Text = "<div style=\"color: Red;\"><em>" + error + "</em></div>";
            flashPanel.Controls.Add(lit);
        }
        // The panel is shown even when the list is empty.
        flashPanel.Visible = true;
    }
}
