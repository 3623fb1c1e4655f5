<%@ Page Language="C#" Inherits="SelfEvaluation.Forms.RenderSettings" %>
<form id="settingsControlForm" runat="server"><asp:PlaceHolder ID="phSettingsControl" runat="server" /></form>
