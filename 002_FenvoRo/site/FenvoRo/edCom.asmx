<%@ WebService Language="C#" Class="FenvoRo.edCom" %>
