<%@ Page Language="C#" Inherits="SelfEvaluation.Preview" MasterPageFile="~/MasterPages/Main.master" Title="Preview" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <asp:ScriptManager ID="smTelerik" runat="server" />
  <h1><asp:Literal ID="ltrPageTitle" runat="server" /></h1>
  <asp:HiddenField ID="hfResponseId" runat="server" />
  <asp:HiddenField ID="hfResponse" runat="server" />
  <asp:HiddenField ID="hfUser" runat="server" />
  <asp:HiddenField ID="hfFormObjectsJson" runat="server" />
  <asp:PlaceHolder ID="phControls" runat="server" />
  <asp:PlaceHolder ID="phFormObjects" runat="server" />
  <asp:PlaceHolder ID="phDoneText" runat="server"><asp:Literal ID="ltrDoneText" runat="server" /></asp:PlaceHolder>
</asp:Content>
