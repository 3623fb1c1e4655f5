<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.Failsafe" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="Failsafelog" runat="server"></div>
<asp:Button ID="DeactivateFailsafe" runat="server" Text="DeactivateFailsafe" OnClick="DeactivateFailsafe_Click" />
