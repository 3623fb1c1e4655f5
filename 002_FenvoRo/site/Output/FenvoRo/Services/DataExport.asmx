<%@ WebService Language="C#" Class="FenvoRo.DataExport" %>
