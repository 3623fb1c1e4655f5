<%@ WebService Language="C#" Class="FenvoRo.Boss" %>
