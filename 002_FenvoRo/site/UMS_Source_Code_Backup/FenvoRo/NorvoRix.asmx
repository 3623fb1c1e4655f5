<%@ WebService Language="C#" Class="FenvoRo.NorvoRix" %>
