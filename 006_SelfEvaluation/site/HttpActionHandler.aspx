<%@ Page Language="C#" Inherits="SelfEvaluation.HttpActionHandler" %>
