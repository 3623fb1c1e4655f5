<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/FenvoRo/UMSDashboard.Master" Inherits="FenvoRo.UmsDashBoard_Center" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <div id="Servers_Holder_2To3" runat="server" visible="false"><asp:PlaceHolder ID="OneColumnOnly" runat="server" /></div>
  <div id="Servers_Holder_4To6" runat="server" visible="false">
    <div class="col-half"><asp:PlaceHolder ID="FirstColumnOfTwo" runat="server" /></div>
    <div class="col-half"><asp:PlaceHolder ID="SecondColumnOfTwo" runat="server" /></div>
  </div>
  <div id="Servers_Holder_6OrMore" runat="server" visible="false">
    <div class="col-third"><asp:PlaceHolder ID="FirstColumnOfThree" runat="server" /></div>
    <div class="col-third"><asp:PlaceHolder ID="SecondColumnOfThree" runat="server" /></div>
    <div class="col-third"><asp:PlaceHolder ID="ThirdColumnOfThree" runat="server" /></div>
  </div>
</asp:Content>
