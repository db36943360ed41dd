<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.serverconfig" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<%@ Register TagPrefix="ie" Namespace="Microsoft.Web.UI.WebControls" Assembly="Stubs" %>
<%@ Register TagPrefix="dd" Namespace="MyCustomColumn" Assembly="PelbeLix" %>
<html>
<head><title>PelbeLix - Server Configuration</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Server Configuration" /></h2>
	<asp:Label id="ServerConfigSubTitleLabel" runat="server" EnableViewState="false" Text="Settings of the FTP server (profile UNIVERSAL)" />
	<ie:TabStrip id="ServerEditTabStrip" runat="server" TargetID="ServerEditMultiPage">
		<ie:Tab Text="General" />
		<ie:Tab Text="Connections/Bans" />
		<ie:Tab Text="Bandwidth" />
		<ie:Tab Text="Data connections" />
		<ie:Tab Text="Interfaces" />
		<ie:Tab Text="Domain restrictions" />
		<ie:Tab Text="IP exclusions" />
		<ie:Tab Text="Scripts" />
		<ie:Tab Text="SSL" />
	</ie:TabStrip>
	<ie:MultiPage id="ServerEditMultiPage" runat="server">
		<ie:PageView runat="server">
			<h3>General</h3>
			<table>
				<tr><td>Server name</td><td><asp:TextBox id="ServerNameTextbox" runat="server" /></td></tr>
				<tr><td>Default folder</td><td><asp:TextBox id="DefaultFolderTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="DefaultListenPortCheckbox" runat="server" Text="Listen port" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="DefaultListenPortTextbox" runat="server" /></td></tr>
				<tr><td>Default password format</td><td><asp:DropDownList id="PasswordFormatDropdownlist" runat="server">
					<asp:ListItem Value="0" Text="Plain text" />
					<asp:ListItem Value="1" Text="Hashed" />
					<asp:ListItem Value="2" Text="Encrypted" />
				</asp:DropDownList></td></tr>
				<tr><td>Status update resolution (ms)</td><td><asp:TextBox id="StatusUpdateResolutionTextbox" runat="server" /></td></tr>
				<tr><td>Transfer update resolution (ms)</td><td><asp:TextBox id="TransferUpdateResolutionTextbox" runat="server" /></td></tr>
			</table>
			<asp:CheckBox id="AutoOnlineCheckbox" runat="server" Text="Go online on startup" /><br />
			<asp:CheckBox id="RememberSiteStateCheckbox" runat="server" Text="Remember the site state" /><br />
			<asp:CheckBox id="ReportRealTimeStatisticsCheckbox" runat="server" Text="Report real-time statistics" /><br />
			<asp:CheckBox id="CaseSensitiveNamesCheckbox" runat="server" Text="Case-sensitive user names" /><br />
			<asp:CheckBox id="CaseSensitivePasswordsCheckbox" runat="server" Text="Case-sensitive passwords" /><br />
			<asp:CheckBox id="CacheUserDatabaseCheckbox" runat="server" Text="Cache the user database" /><br />
			<asp:CheckBox id="LogClientActivityCheckbox" runat="server" Text="Log client activity" /><br />
			<asp:CheckBox id="LocalFileTimeCheckbox" runat="server" Text="Local time in file listings" /><br />
			<asp:CheckBox id="ShowFileOwnershipCheckbox" runat="server" Text="Show file ownership" /><br />
			<asp:CheckBox id="DeleteToRecyclebinCheckbox" runat="server" Text="Delete to the recycle bin" /><br />
			<asp:CheckBox id="ValidateHomeFolderCheckbox" runat="server" Text="Validate home folders" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Connections/Bans</h3>
			<table>
				<tr><td><asp:CheckBox id="ServerLoginLimitCheckbox" runat="server" Text="Server login limit" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="ServerLoginLimitTextbox" runat="server" /></td></tr>
				<tr><td colspan="2"><asp:CheckBox id="BanIPCheckbox" runat="server" Text="Ban hammering addresses" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td></tr>
				<tr><td>Connection attempts</td><td><asp:TextBox id="BanRetryLimitTextbox" runat="server" /></td></tr>
				<tr><td>Within (seconds)</td><td><asp:TextBox id="BanRetryIntervalTextbox" runat="server" /></td></tr>
				<tr><td>Ban interval (minutes)</td><td><asp:TextBox id="ServerBanIntervalTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="BanLoginFailuresCheckbox" runat="server" Text="Ban after login failures" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="BanLoginFailuresCountTextbox" runat="server" /></td></tr>
			</table>
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Bandwidth</h3>
			<table>
				<tr><td><asp:CheckBox id="UseUploadCapCheckbox" runat="server" Text="Upload cap (KB/s)" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="UploadCapTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="UseDownloadCapCheckbox" runat="server" Text="Download cap (KB/s)" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="DownloadCapTextbox" runat="server" /></td></tr>
			</table>
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Data connections</h3>
			<table>
				<tr><td>Data connections</td><td><asp:DropDownList id="DataConnectionTypeDropDownlist" runat="server">
					<asp:ListItem Value="0" Text="Active and passive" />
					<asp:ListItem Value="1" Text="Active only" />
					<asp:ListItem Value="2" Text="Passive only" />
				</asp:DropDownList></td></tr>
				<tr><td>Establishment timeout (seconds)</td><td><asp:TextBox id="DataConnectionEstablishmentTimeoutTextbox" runat="server" /></td></tr>
				<tr><td>Inactivity timeout (seconds)</td><td><asp:TextBox id="DataTransferInactivityTimeoutTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="PassiveHostIPCheckbox" runat="server" Text="Passive host IP" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="PassiveHostIPTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="DataPortRangeCheckbox" runat="server" Text="Data port range" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td>
					<td><asp:TextBox id="DataPortRangeMinTextbox" runat="server" /> to <asp:TextBox id="DataPortRangeMaxTextbox" runat="server" /></td></tr>
			</table>
			<asp:CheckBox id="DetectIPAddressChangesCheckbox" runat="server" Text="Detect IP address changes" /><br />
			<asp:CheckBox id="AutoCorrectPrivateIPsCheckbox" runat="server" Text="Correct private data IPs" /><br />
			<asp:CheckBox id="BindDataIPtoControlIPCheckbox" runat="server" Text="Bind the data IP to the control IP" /><br />
			<asp:CheckBox id="BindRFCDefaultPortCheckbox" runat="server" Text="Bind the RFC default data port" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Interfaces</h3>
			<asp:CheckBox id="UseDefaultInterfaceCheckbox" runat="server" Text="Use the default interface" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" />
			<asp:CheckBoxList id="InterfacesCheckboxList" runat="server" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Domain restrictions</h3>
			<asp:CheckBox id="RestrictedAccessCheckbox" runat="server" Text="Restrict access by domain" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:CheckBox id="BlockUnlistedDomainsCheckbox" runat="server" Text="Block unlisted domains" />
			<asp:DataGrid id="DomainsDataGrid" runat="server" AutoGenerateColumns="false"
				OnEditCommand="DomainsDataGrid_EditCommand" OnUpdateCommand="DomainsDataGrid_UpdateCommand"
				OnCancelCommand="DomainsDataGrid_CancelCommand" OnDeleteCommand="DomainsDataGrid_DeleteCommand">
				<Columns>
					<asp:BoundColumn DataField="Host IP Mask" HeaderText="Host IP Mask" />
					<dd:DropDownColumn DataField="Restriction Type" HeaderText="Restriction Type" />
					<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
					<asp:ButtonColumn CommandName="Delete" Text="Delete" />
				</Columns>
			</asp:DataGrid>
			<asp:Button id="AddNewButton" runat="server" Text="Add restriction" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>IP exclusions</h3>
			<asp:CheckBox id="HostIPExclusionsCheckbox" runat="server" Text="Use host IP exclusions" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" />
			<asp:DataGrid id="ExclusionsDatagrid" runat="server" AutoGenerateColumns="false"
				OnEditCommand="ExclusionsDatagrid_EditCommand" OnUpdateCommand="ExclusionsDatagrid_UpdateCommand"
				OnCancelCommand="ExclusionsDatagrid_CancelCommand" OnDeleteCommand="ExclusionsDatagrid_DeleteCommand">
				<Columns>
					<asp:BoundColumn DataField="Host IP Mask" HeaderText="Host IP Mask" />
					<dd:DropDownColumn DataField="Exclusion Type" HeaderText="Exclusion Type" />
					<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
					<asp:ButtonColumn CommandName="Delete" Text="Delete" />
				</Columns>
			</asp:DataGrid>
			<asp:Button id="AddNewExclusionButton" runat="server" Text="Add exclusion" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Scripts</h3>
			<asp:CheckBox id="ScriptingSubsystemCheckbox" runat="server" Text="Enable scripting" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" />
			<p>Script timeout (seconds) <asp:TextBox id="ScriptExecutionTimeoutTextbox" runat="server" /></p>
			<asp:DataGrid id="ScriptsDatagrid" runat="server" AutoGenerateColumns="false"
				OnEditCommand="ScriptsDatagrid_EditCommand" OnUpdateCommand="ScriptsDatagrid_UpdateCommand"
				OnCancelCommand="ScriptsDatagrid_CancelCommand">
				<Columns>
					<asp:BoundColumn DataField="Name" HeaderText="Name" ReadOnly="true" />
					<asp:BoundColumn DataField="File Name" HeaderText="File Name" ReadOnly="true" />
					<dd:DropDownColumn DataField="Start Type" HeaderText="Start Type" />
					<dd:DropDownColumn DataField="Enabled" HeaderText="Enabled" />
					<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
				</Columns>
			</asp:DataGrid>
			<asp:DropDownList id="ScriptsDropDownlist" runat="server" />
			<asp:Button id="AddScriptButton" runat="server" Text="Add script" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>SSL</h3>
			<table>
				<tr><td>Security mode</td><td><asp:DropDownList id="SSLSecurityDropdownlist" runat="server">
					<asp:ListItem Value="0" Text="No SSL" />
					<asp:ListItem Value="1" Text="Explicit SSL (AUTH TLS)" />
					<asp:ListItem Value="2" Text="Implicit SSL" />
				</asp:DropDownList></td></tr>
				<tr><td>Authentication</td><td><asp:DropDownList id="SSLAuthenticationDropdownlist" runat="server">
					<asp:ListItem Value="0" Text="Password" />
					<asp:ListItem Value="1" Text="Certificate" />
					<asp:ListItem Value="2" Text="Certificate and password" />
				</asp:DropDownList></td></tr>
				<tr><td>Certificate verification</td><td><asp:DropDownList id="SSLVerificationDropdownlist" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnAutoUpdateControls">
					<asp:ListItem Value="0" Text="None" />
					<asp:ListItem Value="1" Text="Verify the client certificate" />
					<asp:ListItem Value="2" Text="Verify against an issuer" />
				</asp:DropDownList></td></tr>
				<tr><td>Server certificate</td><td><asp:DropDownList id="ServerCertDropDownList" runat="server" /></td></tr>
				<tr><td><asp:Label id="IssuerCertLabel" runat="server" Text="Issuer certificate" /></td>
					<td><asp:DropDownList id="IssuerCertDropdownlist" runat="server" /></td></tr>
			</table>
		</ie:PageView>
	</ie:MultiPage>
	<p><asp:LinkButton id="SaveButton" runat="server" Text="Save" /></p>
</form>
</body>
</html>
