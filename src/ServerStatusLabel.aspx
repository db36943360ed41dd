<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.ServerStatusLabel" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Server Status</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Server Status" /></h2>
	<asp:Label id="Label2" runat="server" Text="Live state of the FTP server" />
	<asp:DataGrid id="StatusDataGrid" runat="server" AutoGenerateColumns="true" />
	<p><asp:Label id="Label3" runat="server" Text="Server control" /></p>
	<asp:Button id="OnlineBtn" runat="server" Text="Online" />
	<asp:Button id="OfflineBtn" runat="server" Text="Offline" />
	<asp:Button id="SiteOpenBtn" runat="server" Text="Open site" />
	<asp:Button id="SiteCloseBtn" runat="server" Text="Close site" />
	<asp:Button id="RefreshButton" runat="server" Text="Refresh" />
</form>
</body>
</html>
