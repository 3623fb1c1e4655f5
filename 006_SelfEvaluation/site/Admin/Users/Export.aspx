<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Users.Export" %>
