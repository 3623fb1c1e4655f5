<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.ExamUpload" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
  <form id="form1" runat="server">
    <telerik:RadScriptManager ID="scriptmanager1" runat="server" />
    <telerik:RadAjaxManager ID="ajaxmanager1" runat="server" />
    <div id="popupMainContent" runat="server">
      <telerik:RadAsyncUpload ID="AsyncUpload1" runat="server" OnFileUploaded="AsyncUpload1_FileUploaded" />
      <asp:Button ID="btnExamsUpload" runat="server" OnClick="btnExamsUpload_Click" />
      <telerik:RadListView ID="rlvUploadedFiles" runat="server" OnPreRender="rlvUploadedFiles_PreRender">
        <ItemTemplate>
          <div><%# Eval("FullFileName") %> <%# Eval("Size") %> <a href="?rid=<%# Eval("FileName") %>">X</a></div>
        </ItemTemplate>
      </telerik:RadListView>
    </div>
  </form>
</body>
</html>
