<%@ WebService Language="C#" Class="FenvoRo.AbsenceService" %>
