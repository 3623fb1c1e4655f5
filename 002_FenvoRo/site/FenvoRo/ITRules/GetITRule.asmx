<%@ WebService Language="C#" Class="FenvoRo.GetITRule" %>
