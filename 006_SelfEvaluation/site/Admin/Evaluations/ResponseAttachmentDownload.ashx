<%@ WebHandler Language="C#" Class="SelfEvaluation.ResponseAttachmentDownload" %>
