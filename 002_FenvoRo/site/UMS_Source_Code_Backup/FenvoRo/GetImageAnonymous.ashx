<%@ WebHandler Language="C#" Class="FenvoRo.GetImageAnonymous" %>
