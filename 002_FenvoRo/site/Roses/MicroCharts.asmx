<%@ WebService Language="C#" Class="FenvoRo.MicroCharts" %>
