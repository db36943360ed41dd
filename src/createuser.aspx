<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.createuser" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Create User</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Create User" /></h2>
	<table>
		<tr><td><asp:Label id="Label3" runat="server" Text="Profile name" /></td><td><asp:TextBox id="ProfileNameTextBox" runat="server" /></td></tr>
		<tr><td><asp:Label id="Label4" runat="server" Text="Password" /></td><td><asp:TextBox id="PasswordTextBox" runat="server" /></td></tr>
		<tr><td><asp:Label id="HomeFolderLabel" runat="server" Text="Home folder" /></td><td><asp:TextBox id="HomeFolderTextbox" runat="server" />
			<asp:Label id="HomeFolderHintLabel" runat="server" Text="(empty: the server's default folder)" /></td></tr>
		<tr><td></td><td><asp:RadioButton id="NormalAccountRadioButton" runat="server" GroupName="AccountType" Text="Normal account" Checked="true" AutoPostBack="true" /></td></tr>
		<tr><td></td><td><asp:RadioButton id="GroupAccountRadioButton" runat="server" GroupName="AccountType" Text="Group account" AutoPostBack="true" /></td></tr>
		<tr><td><asp:Label id="SelectGroupLabel" runat="server" Text="Group" /></td><td><asp:DropDownList id="GroupsDropDownList" runat="server" /></td></tr>
	</table>
	<p><asp:Label id="StatusLabel" runat="server" ForeColor="Red" /></p>
	<asp:Button id="CreateNewUserButton" runat="server" Text="Create" />
	<asp:Button id="CancelButton" runat="server" Text="Cancel" />
</form>
</body>
</html>
