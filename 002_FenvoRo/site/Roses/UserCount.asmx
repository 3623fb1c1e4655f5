<%@ WebService Language="C#" Class="FenvoRo.UserCount" %>
