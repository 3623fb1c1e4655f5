<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.RunTemplatesMicroChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="runtemplatesLog_column" runat="server"></div>
<telerik:RadHtmlChart ID="runtemplatesLogChart" runat="server" />
<asp:TextBox ID="txtDaysBackIn" runat="server" style="display:none" />
