<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.WebActivityMicroChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="webActivity_column" runat="server"></div>
<telerik:RadHtmlChart ID="UserLoginChart" runat="server" />
<asp:TextBox ID="txtDaysBackWeb" runat="server" style="display:none" />
