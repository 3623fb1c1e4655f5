<%@ Page Language="C#" Inherits="SelfEvaluation.PrintResponse" MasterPageFile="~/MasterPages/Print.master" Title="Evaluation" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <telerik:RadScriptManager ID="rsmScripts" runat="server" />
  <asp:PlaceHolder ID="phPageContent" runat="server" />
</asp:Content>
