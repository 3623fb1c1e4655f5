<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.MissingUNILogin" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="UNILoginlog" runat="server"></div>
