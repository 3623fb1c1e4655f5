<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.GetSkemabrikkerMicroChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="GetSkemaBrikkerLog_column" runat="server"></div>
<telerik:RadHtmlChart ID="GetSkemaBrikkerLogChart" runat="server" />
<asp:TextBox ID="txtDaysBackIn" runat="server" style="display:none" />
