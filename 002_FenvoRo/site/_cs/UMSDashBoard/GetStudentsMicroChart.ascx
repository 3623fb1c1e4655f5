<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.GetStudentsMicroChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="getstudentsLog_column" runat="server"></div>
<telerik:RadHtmlChart ID="getstudentsLogChart" runat="server" />
<asp:TextBox ID="txtDaysBackIn" runat="server" style="display:none" />
