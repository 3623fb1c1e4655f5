<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.PrintResponse" %>
<h1><asp:Literal ID="ltrPageTitle" runat="server" /></h1>
<p><asp:Literal ID="ltrUserName" runat="server" /><br /><asp:Literal ID="ltrDepartment" runat="server" /></p>
<asp:PlaceHolder ID="phFormObjects" runat="server" />
