<%@ Application Language="C#" Inherits="FenvoRo.Global_asax" %>
