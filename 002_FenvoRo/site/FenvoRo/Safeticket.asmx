<%@ WebService Language="C#" Class="FenvoRo.Safeticket" %>
