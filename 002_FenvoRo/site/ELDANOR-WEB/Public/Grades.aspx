<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.Grades" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <h1><asp:Label ID="module_header" runat="server" /></h1>
  <p><asp:Label ID="welcome_text" runat="server" /></p>
  <div><asp:Label ID="GradeInfoHeader" runat="server" /> <asp:Label ID="GradeCountHeader" runat="server" /> <asp:Label ID="GradeCountLbl" runat="server" />
    <asp:Label ID="LastGradeHeader" runat="server" /> <asp:Label ID="LastGradeLbl" runat="server" /></div>
  <asp:Label ID="ListHeader" runat="server" />
  <asp:Image ID="PrintButton" runat="server" Visible="false" AlternateText="Print" onclick="window.open('PrintGrades.aspx', '_blank');" />
  <ajaxToolkit:Accordion ID="GradePaneHolder" runat="server" />
  <table>
    <tr><th><asp:Label ID="DueDateLabel" runat="server" /></th><th><asp:Label ID="GradeDescriptionLabel" runat="server" /></th>
      <th><asp:Label ID="ExamTypeLabel" runat="server" /></th><th><asp:Label ID="GradesTypeLabel" runat="server" /></th>
      <th><asp:Label ID="GradeLabel" runat="server" /></th><th><asp:Label ID="CommentLabel" runat="server" /></th><th><asp:Label ID="ECTSLabel" runat="server" /></th></tr>
    <asp:Repeater ID="repGrades" runat="server">
      <ItemTemplate>
        <tr><td><%# Eval("DueDate", "{0:d}") %></td><td><%# Eval("CourseDescription") %> <%# Eval("CourseLevel") %></td>
          <td><%# Eval("EvaluationFormShortDescription") %></td><td><%# Eval("EvaluationFormDescription") %></td>
          <td><%# Eval("GradeValue") %></td><td><%# Eval("Comment") %></td><td><%# Eval("ECTS") %></td></tr>
      </ItemTemplate>
    </asp:Repeater>
  </table>
  <div id="NoGradesFoundDiv" runat="server" visible="false">-</div>
</asp:Content>
