<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.webadmin" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<%@ Register TagPrefix="ie" Namespace="Microsoft.Web.UI.WebControls" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Home</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="FTP Service" /></h2>
	<asp:PlaceHolder id="ServerOfflinePH" runat="server">
		<p><asp:Label id="ServerOfflineLable" runat="server" /></p>
		<asp:LinkButton id="StartServiceBtn" runat="server" Text="Start" />
	</asp:PlaceHolder>
	<asp:PlaceHolder id="ServerOnlinePH" runat="server">
		<p><asp:Label id="ServerOnlineLabel" runat="server" /></p>
		<asp:LinkButton id="StopServiceBtn" runat="server" Text="Stop" />
	</asp:PlaceHolder>
	<ie:TreeView id="TreeView1" runat="server" />
</form>
</body>
</html>
