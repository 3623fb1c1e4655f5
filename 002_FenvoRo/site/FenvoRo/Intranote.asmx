<%@ WebService Language="C#" Class="FenvoRo.Intranote" %>
