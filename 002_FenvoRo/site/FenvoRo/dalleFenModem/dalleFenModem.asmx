<%@ WebService Language="C#" Class="FenvoRo.dalleFenModemNew" %>
