<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.serverlogs" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Server Logs</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Server Logs" /></h2>
	<asp:Label id="Label3" runat="server" Text="The FTP server's log" />
	<p><asp:TextBox id="ServerLogsTextBox" runat="server" TextMode="MultiLine" Rows="30" Columns="120" ReadOnly="true" /></p>
	<asp:Button id="Button1" runat="server" Text="Refresh" />
</form>
</body>
</html>
