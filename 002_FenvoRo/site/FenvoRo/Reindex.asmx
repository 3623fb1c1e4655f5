<%@ WebService Language="C#" Class="FenvoRo.Reindex" %>
