<%@ WebService Language="C#" Class="FenvoRo.GetStatus" %>
