<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.editgroup" %>
<%@ Register TagPrefix="skm" Namespace="skmMenu" Assembly="Stubs" %>
<%@ Register TagPrefix="ie" Namespace="Microsoft.Web.UI.WebControls" Assembly="Stubs" %>
<%@ Register TagPrefix="ew" Namespace="eWorld.UI" Assembly="Stubs" %>
<%@ Register TagPrefix="dd" Namespace="MyCustomColumn" Assembly="PelbeLix" %>
<html>
<head><title>PelbeLix - Edit Group</title></head>
<body>
<form runat="server">
	<skm:Menu id="NavMenu" runat="server" />
	<h2><asp:Label id="Label1" runat="server" Text="Edit Group" /></h2>
	<p><asp:Label id="EditGroupSubTitleLabel" runat="server" /></p>
	<p><asp:LinkButton id="SaveButton" runat="server" Text="Save" /> | <asp:LinkButton id="CancelButton" runat="server" Text="Cancel" /></p>
	<ie:TabStrip id="GroupEditTabStrip" runat="server" TargetID="GroupEditMultiPage">
		<ie:Tab Text="General" /><ie:Tab Text="Authentication/Expiry" /><ie:Tab Text="Advanced" /><ie:Tab Text="Bans &amp; Idle" />
		<ie:Tab Text="Site Commands" /><ie:Tab Text="Ratio &amp; Quota" /><ie:Tab Text="IP Rules" /><ie:Tab Text="Scripts" /><ie:Tab Text="Folders" />
	</ie:TabStrip>
	<ie:MultiPage id="GroupEditMultiPage" runat="server">
		<ie:PageView runat="server">
			<h3>General</h3>
			<table>
				<tr><td>Group name</td><td><asp:TextBox id="GroupNameTextbox" runat="server" /></td></tr>
				<tr><td>Shared folder name</td><td><asp:TextBox id="VirtualFolderNameTextbox" runat="server" /></td></tr>
				<tr><td></td><td><asp:CheckBox id="VirtualFolderConfigCheckBox" runat="server" Text="Separate shared folder" /></td></tr>
				<tr><td></td><td><asp:CheckBox id="AutoCreateGroupAccountFoldersCheckBox" runat="server" Text="Create account folders automatically" /></td></tr>
				<tr><td>Maximum logins</td><td><asp:TextBox id="MaxUsersTextbox" runat="server" />
					<asp:DropDownList id="MaxUsersConfigDropDownList" runat="server"><asp:ListItem>Apply to Group</asp:ListItem><asp:ListItem>Apply to Accounts</asp:ListItem></asp:DropDownList></td></tr>
				<tr><td>Idle timeout (seconds)</td><td><asp:TextBox id="IdleTimeoutTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="MaxLoginsPerIPCheckbox" runat="server" Text="Maximum logins per IP" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td><td><asp:TextBox id="MaxLoginsPerIPTextbox" runat="server" /></td></tr>
				<tr><td><asp:CheckBox id="DisableAccountCheckbox" runat="server" Text="Disable account, message" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /></td><td><asp:TextBox id="DisableMsgTextbox" runat="server" /></td></tr>
			</table>
			<asp:CheckBox id="AllowAnonymousCheckbox" runat="server" Text="Allow anonymous access" /><br />
			<asp:CheckBox id="HideHiddenCheckbox" runat="server" Text="Hide hidden files and folders" /><br />
			<asp:CheckBox id="BlockFXPCheckbox" runat="server" Text="Block FXP" /><br />
			<asp:CheckBox id="OwnerCreateCheckbox" runat="server" Text="Owner is the creator of files" /><br />
			<asp:CheckBox id="LogFileTransfersCheckbox" runat="server" Text="Log file transfers" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Authentication/Expiry</h3>
			<table>
				<tr><td>Authentication</td><td><asp:DropDownList id="AuthDropDownList" runat="server">
					<asp:ListItem>Local Authentication</asp:ListItem><asp:ListItem>OS Authentication</asp:ListItem></asp:DropDownList></td></tr>
				<tr><td><asp:Label id="AuthServerLabel" runat="server" Text="Authentication server" /></td><td></td></tr>
				<tr><td></td><td><asp:CheckBox id="ImpersonateCheckbox" runat="server" Text="Impersonate the user" /></td></tr>
				<tr><td><asp:CheckBox id="ExpireDateCheckbox" runat="server" Text="Account expires on" /></td><td><ew:CalendarPopup id="ExpireCalendarPopup" runat="server" /></td></tr>
			</table>
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Advanced</h3>
			<asp:CheckBox id="CustomListenCheckbox" runat="server" Text="Custom listen address" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" />
			<asp:DropDownList id="ListenAddressDropDownlist" runat="server" />
			<asp:Label id="PortLabel" runat="server" Text="Port" /> <asp:TextBox id="PortTextbox" runat="server" /><br />
			<asp:CheckBox id="LimitBandwidthCheckbox" runat="server" Text="Limit bandwidth" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:Label id="UploadCapLabel" runat="server" Text="Upload cap" /> <asp:TextBox id="UploadCapTextbox" runat="server" /> <asp:Label id="UploadCapUnitsLabel" runat="server" Text="KB/s" /><br />
			<asp:Label id="DownloadCapLabel" runat="server" Text="Download cap" /> <asp:TextBox id="DownloadCapTextbox" runat="server" /> <asp:Label id="DownloadCapUnitsLabel" runat="server" Text="KB/s" /><br />
			<asp:CheckBox id="ShareBandwidthCheckbox" runat="server" Text="Bandwidth per connection (not shared)" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Bans &amp; Idle</h3>
			<asp:CheckBox id="BanIPCheckbox" runat="server" Text="Ban IPs that hammer" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:Label id="BanIPLabel1" runat="server" Text="Login attempts" /> <asp:TextBox id="RetryLimitTextbox" runat="server" />
			<asp:Label id="BanIPLabel2" runat="server" Text="within (seconds)" /> <asp:TextBox id="RetryIntervalTextbox" runat="server" /><br />
			<asp:Label id="HammerBanLabel" runat="server" Text="Ban type" />
			<asp:DropDownList id="HammerBanTypeDropdownlist" runat="server">
				<asp:ListItem Value="0">Temporary ban</asp:ListItem><asp:ListItem Value="1">Permanent ban</asp:ListItem><asp:ListItem Value="2">Disconnect only</asp:ListItem>
			</asp:DropDownList><br />
			<asp:Label id="TempBanIntervalLabel1" runat="server" Text="Temporary ban for" /> <asp:TextBox id="TempBanIntervalTextbox" runat="server" />
			<asp:Label id="TempBanIntervalLabel2" runat="server" Text="minutes" /><br />
			<asp:CheckBox id="GlobalPermBanCheckbox" runat="server" Text="Permanent bans apply server-wide" /><br />
			<asp:CheckBox id="AllowIdleCheckbox" runat="server" Text="Allow idling" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:Label id="AntiIdleLabel" runat="server" Text="Anti-idle detection" />
			<asp:DropDownList id="AntiIdleDropdownlist" runat="server">
				<asp:ListItem Value="0">Keep-alive commands</asp:ListItem><asp:ListItem Value="1">Keep-alive and listings</asp:ListItem><asp:ListItem Value="2">Any repeated command</asp:ListItem>
			</asp:DropDownList>
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Site Commands</h3>
			<asp:CheckBox id="SiteAddUserCheckbox" runat="server" Text="SITE ADDUSER" /><br />
			<asp:CheckBox id="SiteDelUserCheckbox" runat="server" Text="SITE DELUSER" /><br />
			<asp:CheckBox id="SiteChPassCheckbox" runat="server" Text="SITE CHPASS" /><br />
			<asp:CheckBox id="SiteDisableUserCheckbox" runat="server" Text="SITE DISABLEUSER" /><br />
			<asp:CheckBox id="SiteEnableUserCheckbox" runat="server" Text="SITE ENABLEUSER" /><br />
			<asp:CheckBox id="SiteUserInfoCheckbox" runat="server" Text="SITE USERINFO" /><br />
			<asp:CheckBox id="SiteCloseCheckbox" runat="server" Text="SITE CLOSE" /><br />
			<asp:CheckBox id="SiteOpenCheckbox" runat="server" Text="SITE OPEN" /><br />
			<asp:CheckBox id="SiteTimeCheckbox" runat="server" Text="SITE TIME" /><br />
			<asp:CheckBox id="SiteWhoCheckbox" runat="server" Text="SITE WHO" /><br />
			<asp:CheckBox id="SiteKickCheckbox" runat="server" Text="SITE KICK" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Ratio &amp; Quota</h3>
			<asp:CheckBox id="EnableRatioCheckbox" runat="server" Text="Enable ratio" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:Label id="UploadRatioLabel" runat="server" Text="Upload" /> <asp:TextBox id="UploadRatioTextbox" runat="server" />
			<asp:Label id="DownloadRatioLabel" runat="server" Text="Download" /> <asp:TextBox id="DownloadRatioTextbox" runat="server" /><br />
			<asp:Label id="RatioCreditsLabel" runat="server" Text="Credits" /> <asp:TextBox id="RatioCreditsTextbox" runat="server" />
			<asp:Label id="RatioUnitsLabel" runat="server" Text="Units" />
			<asp:DropDownList id="RatioUnitsDropdownlist" runat="server">
				<asp:ListItem Value="0">KB</asp:ListItem><asp:ListItem Value="1">MB</asp:ListItem><asp:ListItem Value="2">Files</asp:ListItem>
			</asp:DropDownList><br />
			<asp:CheckBox id="EnableQuotaCheckbox" runat="server" Text="Enable quota" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:Label id="MaxQuotaLabel" runat="server" Text="Maximum quota" /> <asp:TextBox id="MaxQuotaTextbox" runat="server" />
			<asp:Label id="QuotaTypeLabel" runat="server" Text="Quota type" />
			<asp:DropDownList id="QuotaTypeDropdownlist" runat="server">
				<asp:ListItem Value="0">KB</asp:ListItem><asp:ListItem Value="1">Files</asp:ListItem>
			</asp:DropDownList><br />
			<asp:CheckBox id="ShowQuotaUpdatesCheckbox" runat="server" Text="Show quota updates" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>IP Rules</h3>
			<asp:CheckBox id="IPRulesCheckbox" runat="server" Text="Use IP rules" AutoPostBack="true" OnCheckedChanged="OnAutoUpdateControls" /><br />
			<asp:CheckBox id="BlockUnlistedMasksCheckbox" runat="server" Text="Block unlisted IP masks" />
			<asp:DataGrid id="IPRulesDataGrid" runat="server" AutoGenerateColumns="false" OnEditCommand="IPRulesDataGrid_EditCommand"
				OnUpdateCommand="IPRulesDataGrid_UpdateCommand" OnCancelCommand="IPRulesDataGrid_CancelCommand" OnDeleteCommand="IPRulesDataGrid_DeleteCommand">
				<Columns>
					<asp:BoundColumn DataField="Host IP Mask" HeaderText="Host IP Mask" />
					<dd:DropDownColumn DataField="Restriction Type" HeaderText="Restriction Type" />
					<dd:DropDownColumn DataField="Enabled" HeaderText="Enabled" />
					<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
					<asp:ButtonColumn CommandName="Delete" Text="Delete" />
				</Columns>
			</asp:DataGrid>
			<asp:Button id="AddNewIPRuleButton" runat="server" Text="Add IP rule" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Scripts</h3>
			<asp:DataGrid id="ScriptsListDatagrid" runat="server" AutoGenerateColumns="false" OnDeleteCommand="ScriptsListDatagrid_DeleteCommand">
				<Columns>
					<asp:BoundColumn DataField="Script Name" HeaderText="Script Name" />
					<asp:ButtonColumn CommandName="Delete" Text="Delete" />
				</Columns>
			</asp:DataGrid>
			<asp:DropDownList id="ScriptsDropdownlist" runat="server" />
			<asp:Button id="AddScriptButton" runat="server" Text="Add script" />
		</ie:PageView>
		<ie:PageView runat="server">
			<h3>Folders</h3>
			<ie:TreeView id="FoldersTreeView" runat="server" OnSelectedIndexChange="OnFolderSelectionChange" />
			<asp:PlaceHolder id="FolderPropertiesPH" runat="server" Visible="false">
				<asp:Label id="FolderPathLabel" runat="server" Text="Path" /> <asp:TextBox id="FolderPathTextbox" runat="server" /><br />
				<asp:Label id="FolderAliasLabel" runat="server" Text="Alias" /> <asp:TextBox id="FolderAliasTextbox" runat="server" /><br />
				<asp:Label id="FolderPermissionsLabel" runat="server" Text="Permissions" /><br />
				<asp:CheckBox id="ListFolderPermCheckbox" runat="server" Text="List folders" />
				<asp:CheckBox id="CreateSubFolderPermCheckbox" runat="server" Text="Create folders" />
				<asp:CheckBox id="DeleteSubFolderPermCheckbox" runat="server" Text="Delete folders" />
				<asp:CheckBox id="DenyFolderAccessPermCheckbox" runat="server" Text="Deny access" /><br />
				<asp:CheckBox id="ReadFilesPermCheckbox" runat="server" Text="Read files" />
				<asp:CheckBox id="WriteFilesPermCheckbox" runat="server" Text="Write files" />
				<asp:CheckBox id="RenameFilesPermCheckbox" runat="server" Text="Rename files" />
				<asp:CheckBox id="DeleteFilesPermCheckbox" runat="server" Text="Delete files" />
				<asp:CheckBox id="ResumeFileTransfersPermCheckbox" runat="server" Text="Resume transfers" />
				<asp:CheckBox id="PassDownFlagsPermCheckbox" runat="server" Text="Pass permissions down" /><br />
				<asp:LinkButton id="UpdateFolderBtn" runat="server" Text="Update folder" OnClick="UpdateFolderBtn_Click" />
				<asp:LinkButton id="DeleteFolderBtn" runat="server" Text="Delete folder" OnClick="DeleteFolderBtn_Click" />
			</asp:PlaceHolder>
			<asp:PlaceHolder id="VirtualFolderButtonsPH" runat="server" Visible="false">
				<asp:Button id="AddVirtualFolderBtn" runat="server" Text="Add virtual folder" OnClick="AddVirtualFolderBtn_Click" />
			</asp:PlaceHolder>
			<asp:PlaceHolder id="SpecialFolderButtonsPH" runat="server" Visible="false">
				<asp:Button id="AddSpecialFolderBtn" runat="server" Text="Add special folder" OnClick="AddSpecialFolderBtn_Click" />
			</asp:PlaceHolder>
			<asp:PlaceHolder id="MergeFolderButtonsPH" runat="server" Visible="false">
				<asp:Button id="AddMergeFolderBtn" runat="server" Text="Add merge folder" OnClick="AddMergeFolderBtn_Click" />
			</asp:PlaceHolder>
		</ie:PageView>
	</ie:MultiPage>
</form>
</body>
</html>
