<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.serverstats" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<%@ Register TagPrefix="ew" Namespace="eWorld.UI" Assembly="Stubs" %>
<%@ Register TagPrefix="web" Namespace="WebChart" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Statistics</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="PageTitleLabel" runat="server" Text="Statistics" /></h2>
	<table>
		<tr><td><asp:Label id="StatsTypeLabel" runat="server" Text="Chart" /></td><td>
			<asp:DropDownList id="StatsTypeDropDownList" runat="server" AutoPostBack="true">
				<asp:ListItem>Monthly Data Transfers</asp:ListItem>
				<asp:ListItem>Daily Data Transfers</asp:ListItem>
				<asp:ListItem>Yearly Data Transfers</asp:ListItem>
				<asp:ListItem>Daily Logins</asp:ListItem>
				<asp:ListItem>Monthly Logins</asp:ListItem>
				<asp:ListItem>Yearly Logins</asp:ListItem>
			</asp:DropDownList></td></tr>
		<tr><td><asp:Label id="DateLabel" runat="server" Text="Date" /></td><td><ew:CalendarPopup id="StatsCalendarPopup" runat="server" /></td></tr>
	</table>
	<web:ChartControl id="ServerChartControl" runat="server" />
</form>
</body>
</html>
