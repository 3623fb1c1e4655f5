<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SSOMetadata" %>
