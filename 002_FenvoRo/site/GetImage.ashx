<%@ WebHandler Language="C#" Class="FenvoRo.GetImage" %>
