<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.serverbans" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Server Bans</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="PageTitleLabel" runat="server" Text="Server Bans" /></h2>
	<asp:Label id="Label3" runat="server" Text="Banned IP addresses" />
	<asp:DataGrid id="BansDataGrid" runat="server" AutoGenerateColumns="true">
		<Columns>
			<asp:ButtonColumn CommandName="Delete" Text="Delete" />
		</Columns>
	</asp:DataGrid>
	<asp:Button id="RefreshButton" runat="server" Text="Refresh" />
</form>
</body>
</html>
