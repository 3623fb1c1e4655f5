<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SMSOutMicroChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="SMSOut_column" runat="server"></div>
<telerik:RadHtmlChart ID="SMSOutChart" runat="server" />
<asp:TextBox ID="txtDaysBackOut" runat="server" style="display:none" />
