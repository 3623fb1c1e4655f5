<%@ Page Language="C#" Inherits="SelfEvaluation.PrintResponses" %>
<html><body><form runat="server"><asp:PlaceHolder ID="phPageContent" runat="server" /></form></body></html>
