<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.AppleSchoolManager" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <form id="form1" runat="server">
    <telerik:RadScriptManager ID="ScriptManager1" runat="server" />
    <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
    <h1><asp:Label ID="lblModuleHeader" runat="server" /></h1>
    <asp:Label ID="lblWelcomeText" runat="server" />
    <h2><asp:Label ID="lblMyActivities" runat="server" /></h2>
    <select id="dpActivities" runat="server"></select>
    <button id="btnAdd" runat="server" type="button" onclick="addActivity()"><asp:Literal ID="lblAddActivity" runat="server" /></button>
    <p id="loading"><asp:Literal ID="lblLoading" runat="server" /></p>
    <table id="activities">
      <thead><tr><th><asp:Literal ID="lblTblActivity" runat="server" /></th><th><asp:Literal ID="lblTblActivityDescription" runat="server" /></th><th></th></tr></thead>
      <tbody></tbody>
    </table>
    <input type="hidden" id="hdnDeleteConfirmationMsg" runat="server" />
    <input type="hidden" id="hdnSuccessMsg" runat="server" />
    <input type="hidden" id="hdnAlreadyAddedMsg" runat="server" />
    <input type="hidden" id="hdnDeleteMsg" runat="server" />
    <input type="hidden" id="hdnRemoveActivityTitle" runat="server" />
    <script>
      // each row comes as the serializer writes a data row: its values in ItemArray
      function call(action, body) {
        return fetch('/api/AppleSchool/' + action, { method: body ? 'POST' : 'GET', headers: { 'Authorization': 'Bearer ' + localStorage.getItem('token'), 'Content-Type': 'application/json' },
          body: body ? JSON.stringify(body) : undefined }).then(function (r) { return r.json(); });
      }
      function show(rows) {
        var body = document.querySelector('#activities tbody'); body.innerHTML = '';
        rows.forEach(function (row) {
          var tr = body.insertRow(); tr.insertCell().textContent = row.ItemArray[1]; tr.insertCell().textContent = row.ItemArray[2];
          var remove = document.createElement('button'); remove.type = 'button'; remove.textContent = document.getElementById('hdnRemoveActivityTitle').value;
          remove.onclick = function () { if (confirm(document.getElementById('hdnDeleteConfirmationMsg').value)) call('DeleteTeacherActivity', { ID: String(row.ItemArray[0]) }).then(load); };
          tr.insertCell().appendChild(remove);
        });
        document.getElementById('loading').style.display = 'none';
      }
      function load() { call('GetTeacherActivities').then(show); }
      function addActivity() { call('AddTeacherActivity', { activity: document.getElementById('dpActivities').value }).then(show); }
      call('GetActivities').then(function (rows) {
        var select = document.getElementById('dpActivities');
        rows.forEach(function (row) { select.add(new Option(row.ItemArray[0] + ' ' + row.ItemArray[1], row.ItemArray[0])); });
      });
      load();
    </script>
  </form>
</body>
</html>
