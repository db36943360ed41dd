<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.clientlogs" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Client Logs</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="PageTitleLabel" runat="server" Text="Client Logs" /></h2>
	<asp:Label id="Label3" runat="server" Text="Transfers and log of one client" />
	<h3>Downloads</h3>
	<asp:DataGrid id="DownloadsDataGrid" runat="server" AutoGenerateColumns="true" />
	<h3>Uploads</h3>
	<asp:DataGrid id="UploadsDatagrid" runat="server" AutoGenerateColumns="true" />
	<h3>Log</h3>
	<asp:DataGrid id="ClientLogsDatagrid" runat="server" AutoGenerateColumns="true" />
	<asp:Button id="RefreshButton" runat="server" Text="Refresh" />
</form>
</body>
</html>
