<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.groups" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<html>
<head><title>PelbeLix - Groups</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Groups" /></h2>
	<asp:Label id="Label3" runat="server" Text="Groups on the FTP server" />
	<asp:DataGrid id="GroupsDataGrid" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:ButtonColumn CommandName="Edit Group" Text="Edit Group" />
			<asp:ButtonColumn CommandName="Delete Group" Text="Delete Group" />
			<asp:TemplateColumn HeaderText="Group Name"><ItemTemplate><%# Server.HtmlEncode((string)Eval("Group Name")) %></ItemTemplate></asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
	<p><asp:Label id="AddGroupLabel" runat="server" Text="New group name" />
	<asp:TextBox id="GroupNameTextbox" runat="server" />
	<asp:LinkButton id="AddNewGroupBtn" runat="server" Text="Add group" /></p>
	<asp:Button id="Button1" runat="server" Text="Reload" />
</form>
</body>
</html>
