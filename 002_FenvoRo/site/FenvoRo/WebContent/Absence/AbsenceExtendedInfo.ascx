<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.AbsenceInfoHover" %>
<table id="TableInfoHolder" runat="server">
  <tr id="absencePercent" runat="server"><td><asp:Label ID="lblAbsencePercent" runat="server" />%<div id="AbsenceTrendDiv" runat="server"></div><asp:Label ID="LblPrecentHelpText" runat="server" /></td></tr>
  <tr id="Registrations" runat="server"><td><div id="registrationHolder" runat="server"></div></td></tr>
</table>
