<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.clients" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Clients</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Clients" /></h2>
	<asp:Label id="Label3" runat="server" Text="Connected clients" />
	<asp:DataGrid id="ClientsDataGrid" runat="server" AutoGenerateColumns="true">
		<Columns>
			<asp:ButtonColumn CommandName="Kick User" Text="Kick User" />
			<asp:ButtonColumn CommandName="View Logs" Text="View Logs" />
		</Columns>
	</asp:DataGrid>
	<asp:Button id="Button1" runat="server" Text="Refresh" />
</form>
</body>
</html>
