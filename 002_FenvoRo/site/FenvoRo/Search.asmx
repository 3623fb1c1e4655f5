<%@ WebService Language="C#" Class="FenvoRo.Search" %>
