<%@ Page Language="C#" Inherits="SelfEvaluation.Forms.RenderObject" %>
