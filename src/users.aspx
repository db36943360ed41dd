<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.users" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Users</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Users" /></h2>
	<asp:Label id="Label3" runat="server" Text="User accounts on the FTP server" />
	<asp:DataGrid id="UsersDataGrid" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:ButtonColumn CommandName="Edit User" Text="Edit User" />
			<asp:ButtonColumn CommandName="Delete User" Text="Delete User" />
			<asp:TemplateColumn HeaderText="User Name"><ItemTemplate><%# Server.HtmlEncode((string)Eval("User Name")) %></ItemTemplate></asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
	<asp:LinkButton id="AddNewUserBtn" runat="server" Text="Add new user" OnClick="OnAddNewUser" />
	<asp:Button id="Button1" runat="server" Text="Reload" />
</form>
</body>
</html>
