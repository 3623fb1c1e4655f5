<%@ Application Inherits="GuardianMVC.MvcApplication" Language="C#" %>
