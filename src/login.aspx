<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.LoginForm" %>
<html>
<head><title>PelbeLix - Login</title></head>
<body>
<form runat="server">
	<h2>FTP Server Administration</h2>
	<table>
		<tr><td>User name</td><td><asp:TextBox id="UserNameField" runat="server" />
			<asp:RequiredFieldValidator id="Req1" runat="server" ControlToValidate="UserNameField" ErrorMessage="Please enter a user name" /></td></tr>
		<tr><td>Password</td><td><asp:TextBox id="PasswordField" runat="server" TextMode="Password" />
			<asp:RequiredFieldValidator id="Requiredfieldvalidator4" runat="server" ControlToValidate="PasswordField" ErrorMessage="Please enter a password" /></td></tr>
		<tr><td></td><td><asp:LinkButton id="LoginButton" runat="server" Text="Login" /></td></tr>
	</table>
	<asp:Label id="InfoLabelLogin" runat="server" ForeColor="Red" />
</form>
</body>
</html>
