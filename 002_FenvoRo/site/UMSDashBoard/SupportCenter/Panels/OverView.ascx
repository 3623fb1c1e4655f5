<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.ServerOverView" %>
<div id="panel" runat="server" class="panel">
  <h4><asp:Label ID="ServerName" runat="server" /></h4>
  <div id="Failsafe" runat="server" visible="false">Failsafe is down</div>
  <div id="missing_unilogins" runat="server" visible="false">UNI-Logins are missing</div>
  <div id="jobstatus" runat="server"></div>
  <div id="servicestatus" runat="server"></div>
  <div id="license_valid" runat="server" visible="false"><asp:Label ID="license_valid_text" runat="server" /></div>
  <div id="license_expires_soon" runat="server" visible="false"><asp:Label ID="license_expires_soon_text" runat="server" /></div>
  <div id="license_expired" runat="server" visible="false"><asp:Label ID="license_expired_text" runat="server" /></div>
  <ul>
    <li>Activities: <asp:Label ID="activity_count" runat="server" /></li>
    <li>Students: <asp:Label ID="student_count" runat="server" /></li>
    <li>Employees: <asp:Label ID="employee_count" runat="server" /></li>
    <li>Templates: <asp:Label ID="template_count" runat="server" /></li>
    <li>Logins: <asp:Label ID="login_count" runat="server" /></li>
  </ul>
</div>
