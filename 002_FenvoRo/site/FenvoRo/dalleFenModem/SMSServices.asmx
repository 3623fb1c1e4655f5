<%@ WebService Language="C#" Class="FenvoRo.SMSServicesNew" %>
