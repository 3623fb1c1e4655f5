<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.LastRunDetails" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<telerik:RadListView ID="RADUserChangeList" runat="server"><ItemTemplate><div><%# Eval("title") %>: <%# Eval("created_count") %> / <%# Eval("deleted_count") %></div></ItemTemplate></telerik:RadListView>
<div id="nochangesfound" runat="server"></div>
<telerik:RadToolTipManager ID="AutoTooltipLastRun" runat="server" />
