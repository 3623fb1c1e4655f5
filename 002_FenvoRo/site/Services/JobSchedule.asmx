<%@ WebService Language="C#" Class="FenvoRo.JobSchedule" %>
