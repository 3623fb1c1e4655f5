<%@ WebService Language="C#" Class="FenvoRo.Exams" %>
