<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.ReadPreviewImage" %>
<form id="form1" runat="server"></form>
