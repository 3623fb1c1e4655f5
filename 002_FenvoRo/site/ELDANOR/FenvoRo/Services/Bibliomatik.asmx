<%@ WebService Language="C#" Class="FenvoRo.Bibliomatik" %>
