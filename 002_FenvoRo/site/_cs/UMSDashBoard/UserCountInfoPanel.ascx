<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.UserCountInfoPanel" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<telerik:RadListView ID="RADSUserCount" runat="server"><ItemTemplate><div><%# Eval("Tooltip") %></div></ItemTemplate></telerik:RadListView>
<telerik:RadToolTipManager ID="AutoTooltipUserCount" runat="server" />
