<%@ WebService Language="C#" Class="FenvoRo.SMSservice" %>
