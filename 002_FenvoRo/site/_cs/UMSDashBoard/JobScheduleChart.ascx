<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.JobScheduleChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
