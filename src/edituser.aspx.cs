/*
 * Edits one FTP user account, picked by the ProfileName request parameter, through the
 * BMFTPRealTimeStats COM-style classes. On the first, non-postback load RefreshData opens the
 * account and stores it in session under "userobject:" plus the profile name. It then copies the
 * account's settings, ratio, quota, folder tree, IP rules and scripts into the page controls.
 * Later postbacks look that session object up again and change it in place: folder handlers decode
 * the selected tree node's NodeData, and the IP-rule and script grids rebind after each change.
 * SaveButton_Click copies the controls back, calls User.Save, drops the session entry and
 * redirects to users.aspx.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;
using eWorld.UI;

namespace PelbeLix
{
	/// <summary>
	/// Page state lives in two places: form values travel in control view state, while the account
	/// object sits in Session["userobject:&lt;profile&gt;"]. Folder, grid and script handlers do
	/// nothing when that session entry is missing, while SaveButton_Click shows a "No user accounts
	/// to save" message instead.
	/// </summary>
	public class edituser : System.Web.UI.Page
	{
		/// <summary>
		/// ASP.NET assigns these protected fields from the page's server controls that have the
		/// same IDs, so renaming a field means renaming the control ID in the markup as well.
		/// </summary>
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label AuthServerLabel;
		protected System.Web.UI.WebControls.Label PortLabel;
		protected System.Web.UI.WebControls.Label UploadCapLabel;
		protected System.Web.UI.WebControls.Label UploadCapUnitsLabel;
		protected System.Web.UI.WebControls.Label DownloadCapLabel;
		protected System.Web.UI.WebControls.Label DownloadCapUnitsLabel;
		protected System.Web.UI.WebControls.Label BanIPLabel1;
		protected System.Web.UI.WebControls.Label BanIPLabel2;
		protected System.Web.UI.WebControls.Label HammerBanLabel;
		protected System.Web.UI.WebControls.Label TempBanIntervalLabel1;
		protected System.Web.UI.WebControls.Label TempBanIntervalLabel2;
		protected System.Web.UI.WebControls.Label AntiIdleLabel;
		protected System.Web.UI.WebControls.Label UploadRatioLabel;
		protected System.Web.UI.WebControls.Label DownloadRatioLabel;
		protected System.Web.UI.WebControls.Label RatioCreditsLabel;
		protected System.Web.UI.WebControls.Label RatioUnitsLabel;
		protected System.Web.UI.WebControls.Label MaxQuotaLabel;
		protected System.Web.UI.WebControls.Label QuotaTypeLabel;
		protected System.Web.UI.WebControls.Label FolderAliasLabel;
		protected System.Web.UI.WebControls.Label FolderPathLabel;
		protected System.Web.UI.WebControls.Label FolderPermissionsLabel;
		protected System.Web.UI.WebControls.Label MaxUsersLabel;
		protected System.Web.UI.WebControls.Label IdleTimeoutLabel;
		protected System.Web.UI.WebControls.CheckBox LogFileTransfersCheckbox;
		protected System.Web.UI.WebControls.Label FolderProfileLabel;
		/// <summary>
		/// ExpireDateCheckbox switches ExpireCalendarPopup on and off in ControlsUpdate and
		/// round-trips as User.UseExpireDate.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox ExpireDateCheckbox;
		protected System.Web.UI.WebControls.CheckBox ImpersonateCheckbox;
		protected System.Web.UI.WebControls.CheckBox MaxLoginsPerIPCheckbox;
		protected System.Web.UI.WebControls.CheckBox AllowAnonymousCheckbox;
		protected System.Web.UI.WebControls.CheckBox HideHiddenCheckbox;
		/// <summary>
		/// DisableAccountCheckbox holds the inverse of User.EnableAccount: RefreshData negates the
		/// value on load and SaveButton_Click negates it again on save, so the two places must
		/// change together.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox DisableAccountCheckbox;
		protected System.Web.UI.WebControls.CheckBox BypassServerMaxCheckbox;
		protected System.Web.UI.WebControls.CheckBox BlockFXPCheckbox;
		protected System.Web.UI.WebControls.CheckBox OwnerCreateCheckbox;
		protected System.Web.UI.WebControls.CheckBox CustomListenCheckbox;
		protected System.Web.UI.WebControls.CheckBox LimitBandwidthCheckbox;
		/// <summary>
		/// ShareBandwidthCheckbox holds the inverse of User.ShareBandwidth, negated both on load
		/// and on save; ControlsUpdate also makes it usable only while LimitBandwidthCheckbox is
		/// checked.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox ShareBandwidthCheckbox;
		protected System.Web.UI.WebControls.CheckBox BanIPCheckbox;
		protected System.Web.UI.WebControls.CheckBox GlobalPermBanCheckbox;
		protected System.Web.UI.WebControls.CheckBox AllowIdleCheckbox;
		protected System.Web.UI.WebControls.CheckBox EnableRatioCheckbox;
		protected System.Web.UI.WebControls.CheckBox EnableQuotaCheckbox;
		protected System.Web.UI.WebControls.CheckBox ShowQuotaUpdatesCheckbox;
		protected System.Web.UI.WebControls.CheckBox IPRulesCheckbox;
		protected System.Web.UI.WebControls.CheckBox BlockUnlistedMasksCheckbox;
		/// <summary>
		/// The eleven Site checkboxes map one to one onto the User.Site flags of the same meaning,
		/// and ControlsUpdate disables every one of them for accounts that belong to a group.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox SiteAddUserCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteDelUserCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteChPassCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteDisableUserCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteEnableUserCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteUserInfoCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteCloseCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteOpenCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteTimeCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteWhoCheckbox;
		protected System.Web.UI.WebControls.CheckBox SiteKickCheckbox;
		/// <summary>
		/// These ten permission checkboxes describe the folder selected in FoldersTreeView, not the
		/// account. ResetFolderInfoControls clears them, OnFolderSelectionChange loads them, and
		/// UpdateFolderBtn_Click writes them back; ResumeFileTransfersPermCheckbox maps to
		/// AppendFilePermission.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox ListFolderPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox CreateSubFolderPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox DeleteSubFolderPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox DenyFolderAccessPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox ReadFilesPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox WriteFilesPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox RenameFilesPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox DeleteFilesPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox ResumeFileTransfersPermCheckbox;
		protected System.Web.UI.WebControls.CheckBox PassDownFlagsPermCheckbox;
		/// <summary>
		/// RootFolderTextbox is filled by RefreshData with the root folder's path and is not read
		/// anywhere on this page, so editing it changes nothing; the root path is changed through
		/// the folder tree instead.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox RootFolderTextbox;
		protected System.Web.UI.WebControls.TextBox ProfileNameTextbox;
		protected System.Web.UI.WebControls.TextBox LoginNameTextbox;
		/// <summary>
		/// PasswordTextbox is never filled from the account. On save, a non-empty value is passed
		/// to User.ChangePassword, and an empty box leaves the stored password untouched.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox PasswordTextbox;
		protected System.Web.UI.WebControls.TextBox AuthServerTextbox;
		protected System.Web.UI.WebControls.TextBox MaxUsersTextbox;
		protected System.Web.UI.WebControls.TextBox IdleTimeoutTextbox;
		protected System.Web.UI.WebControls.TextBox EmailAddressTextbox;
		protected System.Web.UI.WebControls.TextBox DisableMsgTextbox;
		protected System.Web.UI.WebControls.TextBox MaxLoginsPerIPTextbox;
		protected System.Web.UI.WebControls.TextBox PortTextbox;
		protected System.Web.UI.WebControls.TextBox UploadCapTextbox;
		protected System.Web.UI.WebControls.TextBox DownloadCapTextbox;
		protected System.Web.UI.WebControls.TextBox RetryLimitTextbox;
		protected System.Web.UI.WebControls.TextBox RetryIntervalTextbox;
		protected System.Web.UI.WebControls.TextBox TempBanIntervalTextbox;
		protected System.Web.UI.WebControls.TextBox UploadRatioTextbox;
		protected System.Web.UI.WebControls.TextBox DownloadRatioTextbox;
		protected System.Web.UI.WebControls.TextBox RatioCreditsTextbox;
		protected System.Web.UI.WebControls.TextBox MaxQuotaTextbox;
		protected System.Web.UI.WebControls.TextBox FolderAliasTextbox;
		protected System.Web.UI.WebControls.TextBox FolderPathTextbox;
		/// <summary>
		/// The selected value is compared with "OS Authentication" exactly in ControlsUpdate but
		/// case-insensitively in SaveButton_Click, so the list item values must match that text
		/// exactly for the enable logic to work.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList AuthDropDownList;
		/// <summary>
		/// These dropdowns hold numeric codes as strings: RefreshData selects an item with
		/// Convert.ToString of the account value, and SaveButton_Click turns the selection back
		/// with Convert.ToInt32.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList HammerBanTypeDropdownlist;
		protected System.Web.UI.WebControls.DropDownList AntiIdleDropdownlist;
		protected System.Web.UI.WebControls.DropDownList RatioUnitsDropdownlist;
		protected System.Web.UI.WebControls.DropDownList QuotaTypeDropdownlist;
		/// <summary>
		/// RefreshData fills this list with "Default" followed by each server interface address,
		/// and only on the first load; on postbacks the items come back from view state.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList ListenAddressDropDownlist;
		/// <summary>
		/// Item values "0", "1" and "2" stand for MergeAccountParentFolders, UseAccountFolders and
		/// UseParentFolders, both when loading and when saving.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList FolderProfileDropdownList;
		/// <summary>
		/// The profile-choice dropdowns on these lines are enabled only for accounts in a group;
		/// ControlsUpdate disables them for stand-alone accounts.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList RatioProfileDropdownlist;
		protected System.Web.UI.WebControls.DropDownList QuotaPropertiesDropdownlist; 
		protected System.Web.UI.WebControls.DropDownList IPRulesProfileDropdownList;
		/// <summary>
		/// Each item's text is a server script name and its value is the script GUID;
		/// AddScriptButton_Click attaches the selected GUID to the account.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList ScriptsDropdownlist;
		protected System.Web.UI.WebControls.DropDownList ScriptPropertiesDropdownlist;
		/// <summary>
		/// Columns 1 and 2 of this grid are MyCustomColumn.DropDownColumn instances whose choice
		/// lists UpdateIPRulesDatagrid sets, and DataKeys hold each rule's GUID for the edit and
		/// delete handlers.
		/// </summary>
		protected System.Web.UI.WebControls.DataGrid IPRulesDataGrid;
		protected System.Web.UI.WebControls.DataGrid ScriptsListDatagrid;
		protected System.Web.UI.WebControls.LinkButton UpdateFolderBtn;
		protected System.Web.UI.WebControls.LinkButton DeleteFolderBtn;
		protected System.Web.UI.WebControls.LinkButton SaveButton;
		protected System.Web.UI.WebControls.LinkButton CancelButton;
		protected System.Web.UI.WebControls.Button AddVirtualFolderBtn;
		protected System.Web.UI.WebControls.Button AddSpecialFolderBtn;
		protected System.Web.UI.WebControls.Button AddMergeFolderBtn;
		protected System.Web.UI.WebControls.Button AddNewIPRuleButton;
		protected System.Web.UI.WebControls.Button AddScriptButton;
		/// <summary>
		/// Only one of these placeholders is shown for a given tree selection. The three button
		/// placeholders appear for the group nodes, and FolderPropertiesPH appears for actual
		/// folders.
		/// </summary>
		protected System.Web.UI.WebControls.PlaceHolder FolderPropertiesPH;
		protected System.Web.UI.WebControls.PlaceHolder VirtualFolderButtonsPH;
		protected System.Web.UI.WebControls.PlaceHolder SpecialFolderButtonsPH;
		protected System.Web.UI.WebControls.PlaceHolder MergeFolderButtonsPH;

		/// <summary>
		/// The tab strip and multipage start hidden in RefreshData and are shown only after an
		/// account opens successfully, so the editor never displays without a loaded account.
		/// </summary>
		protected Microsoft.Web.UI.WebControls.TabStrip UserEditTabStrip;
		protected Microsoft.Web.UI.WebControls.MultiPage UserEditMultiPage;
		protected eWorld.UI.CalendarPopup ExpireCalendarPopup;
		protected System.Web.UI.WebControls.Label EditUserSubTitleLabel;
		/// <summary>
		/// Every node's NodeData is "profile:type:id", and merge-folder nodes add ":path"; each
		/// folder handler splits it on ':' to find the account, the kind of node and the folder ID.
		/// </summary>
		protected Microsoft.Web.UI.WebControls.TreeView FoldersTreeView;
		/// <summary>
		/// NavMenu is bound to menu.xml from the site folder, and only on the first load of the
		/// page.
		/// </summary>
		protected skmMenu.Menu NavMenu;

		/// <summary>
		/// Sets Enabled on dependent controls from the current state of their governing checkboxes
		/// and dropdown, then applies the group rules on top. It runs at the end of RefreshData and
		/// on every auto-update postback, so it must only read control state and never change
		/// values.
		/// </summary>
		private void ControlsUpdate()
		{
			//
			// Controls with auto update support
			//
			ImpersonateCheckbox.Enabled = 
				AuthDropDownList.SelectedValue == "OS Authentication";
			AuthServerTextbox.Enabled = 
				AuthDropDownList.SelectedValue == "OS Authentication";
			AuthServerLabel.Enabled = 
				AuthDropDownList.SelectedValue == "OS Authentication";
			ExpireCalendarPopup.Enabled = ExpireDateCheckbox.Checked;
			MaxLoginsPerIPTextbox.Enabled = 
				MaxLoginsPerIPCheckbox.Checked;
			DisableMsgTextbox.Enabled = DisableAccountCheckbox.Checked;
			// The chained assignment flows right to left, so PortLabel, PortTextbox and the listen
			// address list all take CustomListenCheckbox.Checked.
			PortLabel.Enabled = PortTextbox.Enabled = 
				ListenAddressDropDownlist.Enabled = 
				CustomListenCheckbox.Checked;
			// The bandwidth caps and the share option are editable only while bandwidth limiting
			// is checked.
			UploadCapTextbox.Enabled = DownloadCapTextbox.Enabled = 
				ShareBandwidthCheckbox.Enabled = 
				LimitBandwidthCheckbox.Checked;
			UploadCapLabel.Enabled = UploadCapUnitsLabel.Enabled = 
				LimitBandwidthCheckbox.Checked;
			DownloadCapLabel.Enabled = DownloadCapUnitsLabel.Enabled =
				LimitBandwidthCheckbox.Checked;
			// The retry limit and interval fields and their labels follow BanIPCheckbox, so
			// clearing the hammer ban greys out all four.
			RetryLimitTextbox.Enabled = BanIPLabel1.Enabled =
				RetryIntervalTextbox.Enabled = BanIPLabel2.Enabled =
				BanIPCheckbox.Checked;
			// This is inverted: the anti-idle choice is editable only when idling is not allowed,
			// because AllowIdleCheckbox.Checked is negated.
			AntiIdleLabel.Enabled = AntiIdleDropdownlist.Enabled =
				!AllowIdleCheckbox.Checked;
			UploadRatioTextbox.Enabled = UploadRatioLabel.Enabled =
				EnableRatioCheckbox.Checked;
			DownloadRatioLabel.Enabled = DownloadRatioTextbox.Enabled = 
				EnableRatioCheckbox.Checked;
			RatioCreditsTextbox.Enabled = RatioCreditsLabel.Enabled = 
				EnableRatioCheckbox.Checked;
			RatioUnitsLabel.Enabled = RatioUnitsDropdownlist.Enabled = 
				EnableRatioCheckbox.Checked;
			// The quota fields follow EnableQuotaCheckbox the same way the ratio fields above
			// follow EnableRatioCheckbox.
			MaxQuotaLabel.Enabled = MaxQuotaTextbox.Enabled = 
				EnableQuotaCheckbox.Checked;
			ShowQuotaUpdatesCheckbox.Enabled = QuotaTypeLabel.Enabled = 
				QuotaTypeDropdownlist.Enabled = EnableQuotaCheckbox.Checked;
			// The IP rules grid, its add button and the block-unlisted option are usable only
			// while IPRulesCheckbox is checked.
			BlockUnlistedMasksCheckbox.Enabled = AddNewIPRuleButton.Enabled = 
				IPRulesDataGrid.Enabled = IPRulesCheckbox.Checked;

			// The group check comes last so that it overrides the checkbox-driven states above.
			// For example, a group member with LimitBandwidthCheckbox checked still ends with
			// UploadCapTextbox disabled. Without a ProfileName parameter or a session entry, only
			// the checkbox rules apply.
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = 
						(BMFTPRealTimeStats.CUserClass)Session[curUser];
					// Group members keep their group's values for every setting listed here, so
					// all of those controls are disabled regardless of their checkboxes.
					if (User.InGroup) 
					{
						MaxUsersLabel.Enabled = MaxUsersTextbox.Enabled =
							IdleTimeoutLabel.Enabled = IdleTimeoutTextbox.Enabled = 
							MaxLoginsPerIPCheckbox.Enabled = MaxLoginsPerIPTextbox.Enabled = 
							AllowAnonymousCheckbox.Enabled = 
							HideHiddenCheckbox.Enabled = BypassServerMaxCheckbox.Enabled =
							BlockFXPCheckbox.Enabled = OwnerCreateCheckbox.Enabled =
							CustomListenCheckbox.Enabled = ListenAddressDropDownlist.Enabled = 
							PortLabel.Enabled = PortTextbox.Enabled = 
							LimitBandwidthCheckbox.Enabled = ShareBandwidthCheckbox.Enabled =
							UploadCapLabel.Enabled = UploadCapTextbox.Enabled =
							UploadCapUnitsLabel.Enabled = 
							DownloadCapLabel.Enabled = DownloadCapTextbox.Enabled =
							DownloadCapUnitsLabel.Enabled =
							BanIPCheckbox.Enabled = 
							RetryLimitTextbox.Enabled = BanIPLabel1.Enabled =
							RetryIntervalTextbox.Enabled = 
							BanIPLabel2.Enabled = HammerBanLabel.Enabled = 
							HammerBanTypeDropdownlist.Enabled =
							TempBanIntervalLabel1.Enabled = 
							TempBanIntervalLabel2.Enabled = 
							TempBanIntervalTextbox.Enabled = 
							GlobalPermBanCheckbox.Enabled = 
							AllowIdleCheckbox.Enabled =
							AntiIdleLabel.Enabled = AntiIdleDropdownlist.Enabled =
							SiteAddUserCheckbox.Enabled = SiteDelUserCheckbox.Enabled =
							SiteChPassCheckbox.Enabled =
							SiteDisableUserCheckbox.Enabled =
							SiteEnableUserCheckbox.Enabled =
							SiteUserInfoCheckbox.Enabled =
							SiteCloseCheckbox.Enabled = SiteOpenCheckbox.Enabled =
							SiteTimeCheckbox.Enabled = SiteWhoCheckbox.Enabled =
							SiteKickCheckbox.Enabled = false;				
						// Group members instead choose, through these dropdowns, how folders, IP
						// rules, scripts, ratio and quota are combined with the group.
						FolderProfileDropdownList.Enabled = FolderProfileLabel.Enabled = true;
						IPRulesProfileDropdownList.Enabled = true;
						ScriptPropertiesDropdownlist.Enabled = true;
						RatioProfileDropdownlist.Enabled = true;
						QuotaPropertiesDropdownlist.Enabled = true;
					}
					else
					{
						// Stand-alone accounts have no group to take settings from, so the
						// profile-choice dropdowns are disabled while their other controls keep
						// the checkbox-driven states.
						FolderProfileDropdownList.Enabled = FolderProfileLabel.Enabled = false;
						IPRulesProfileDropdownList.Enabled = false;
						ScriptPropertiesDropdownlist.Enabled = false;
						RatioProfileDropdownlist.Enabled = false;
						QuotaPropertiesDropdownlist.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns the folder panel to a blank, hidden, read-only state. OnFolderSelectionChange
		/// calls it before loading a new selection, so no text or permission from the previous node
		/// survives into the next one.
		/// </summary>
		private void ResetFolderInfoControls()
		{
			// All four placeholders are hidden, and each folder type in OnFolderSelectionChange
			// then turns on only the one it needs.
			FolderPropertiesPH.Visible = SpecialFolderButtonsPH.Visible = 
			VirtualFolderButtonsPH.Visible = false;
			MergeFolderButtonsPH.Visible = false;
			// Text is cleared as well as disabled, because a merge-folder selection later fills
			// only the path box and must not show an alias left from an earlier node.
			FolderPathTextbox.Text = FolderAliasTextbox.Text = "";
			FolderPathTextbox.Enabled = FolderAliasTextbox.Enabled = false;
			FolderPathTextbox.Visible = FolderAliasTextbox.Visible = true;
			FolderPathLabel.Enabled = FolderAliasLabel.Enabled = false;
			FolderPathLabel.Visible = FolderAliasLabel.Visible = true;
			FolderPermissionsLabel.Visible = false;
			ListFolderPermCheckbox.Enabled = 
				ListFolderPermCheckbox.Checked = false;
			CreateSubFolderPermCheckbox.Enabled = 
				CreateSubFolderPermCheckbox.Checked = false;
			DeleteSubFolderPermCheckbox.Enabled = 
				DeleteSubFolderPermCheckbox.Checked = false;
			DenyFolderAccessPermCheckbox.Enabled = 
				DenyFolderAccessPermCheckbox.Checked = false;
			ReadFilesPermCheckbox.Enabled = 
				ReadFilesPermCheckbox.Checked = false;
			WriteFilesPermCheckbox.Enabled = 
				WriteFilesPermCheckbox.Checked = false;
			RenameFilesPermCheckbox.Enabled = 
				RenameFilesPermCheckbox.Checked = false;
			DeleteFilesPermCheckbox.Enabled = 
				DeleteFilesPermCheckbox.Checked = false;
			ResumeFileTransfersPermCheckbox.Enabled = 
				ResumeFileTransfersPermCheckbox.Checked = false;
			PassDownFlagsPermCheckbox.Enabled =
				PassDownFlagsPermCheckbox.Checked = false;
			// Both folder buttons start disabled, and only a selection that loads a real folder
			// turns them back on.
			UpdateFolderBtn.Enabled = DeleteFolderBtn.Enabled = false;
		}

		/// <summary>
		/// Shows the folder panel with the path, alias, all ten permissions and both buttons
		/// visible and editable. Callers narrow it afterwards for root, special and merge folders,
		/// so it must run before those per-type adjustments or it would undo them.
		/// </summary>
		private void EnableFolderInfoControls()
		{
			FolderPropertiesPH.Visible = true;
			MergeFolderButtonsPH.Visible = SpecialFolderButtonsPH.Visible = 
			VirtualFolderButtonsPH.Visible = false;
			FolderPathTextbox.Enabled = FolderAliasTextbox.Enabled = true;
			FolderPathTextbox.Visible = FolderAliasTextbox.Visible = true;
			FolderPathLabel.Enabled = FolderAliasLabel.Enabled = true;
			FolderPathLabel.Visible = FolderAliasLabel.Visible = true;
			FolderPermissionsLabel.Visible = true;
			ListFolderPermCheckbox.Enabled = ListFolderPermCheckbox.Visible = true;
			CreateSubFolderPermCheckbox.Enabled = CreateSubFolderPermCheckbox.Visible = true;
			DeleteSubFolderPermCheckbox.Enabled = DeleteSubFolderPermCheckbox.Visible = true;
			DenyFolderAccessPermCheckbox.Enabled = DenyFolderAccessPermCheckbox.Visible = true;
			ReadFilesPermCheckbox.Enabled = ReadFilesPermCheckbox.Visible = true;
			WriteFilesPermCheckbox.Enabled = WriteFilesPermCheckbox.Visible = true;
			RenameFilesPermCheckbox.Enabled = RenameFilesPermCheckbox.Visible = true;
			DeleteFilesPermCheckbox.Enabled = DeleteFilesPermCheckbox.Visible = true;
			ResumeFileTransfersPermCheckbox.Enabled = ResumeFileTransfersPermCheckbox.Visible = true;
			PassDownFlagsPermCheckbox.Enabled = PassDownFlagsPermCheckbox.Visible = true;
			UpdateFolderBtn.Visible = UpdateFolderBtn.Enabled = true;
			DeleteFolderBtn.Visible = DeleteFolderBtn.Enabled = true;
		}


		/// <summary>
		/// Adds one checkbox node under node for each subdirectory of fullpath, descending
		/// depth-first. For example, a path holding A\B and C gives the nodes A (with child B) and
		/// C. Directory.GetDirectories throws when fullpath does not exist or cannot be read.
		/// </summary>
		private void FillFolderTree(Microsoft.Web.UI.WebControls.TreeNode node, 
			string fullpath)
		{	
			string[] dirs = Directory.GetDirectories(fullpath);
			
			foreach (string dir in dirs)
			{
				DirectoryInfo info = new DirectoryInfo(dir);

				Microsoft.Web.UI.WebControls.TreeNode newnode = new Microsoft.Web.UI.WebControls.TreeNode();

				newnode.Text = info.Name;
				newnode.CheckBox = true;
				// Subdirectories are listed up front only to decide whether to recurse; leaf
				// folders get no recursive call.
				string[] subdirs = Directory.GetDirectories(info.FullName);
				
				if (subdirs.Length > 0)
					this.FillFolderTree(newnode, info.FullName);
			
				// The child is attached only after its own subtree is complete, so every node
				// arrives under its parent fully built.
				node.Nodes.Add(newnode);
			}  
		}

		/// <summary>
		/// Rebuilds the account's script list grid from the session-held user. Each add or remove
		/// of a script calls it so that the grid matches the account.
		/// </summary>
		private void UpdateScriptsDatagrid()
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					// The server scripts object is needed here only to turn each attached GUID
					// into a display name.
					BMFTPRealTimeStats.CServerScriptsClass serverscripts = new BMFTPRealTimeStats.CServerScriptsClass();
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if ((User != null) && (serverscripts != null))
					{
						// GetScriptsIDList returns its IDs as an object array of strings, hence
						// the cast and the string loop variable.
						object[] id_guids = (object[])User.GetScriptsIDList();
						DataSet ds = new DataSet("Scripts");

						ds.Tables.Add();
						ds.Tables[0].Columns.Add("Script Name");
						ds.Tables[0].Columns.Add("GUID");

						foreach (string id_guid in id_guids)
						{
							// Empty IDs are skipped, so an empty entry in the list yields no grid
							// row.
							if (id_guid.Length > 0)
							{
								DataRow dr = ds.Tables[0].NewRow();
								dr["Script Name"] = serverscripts.GetScriptName(id_guid);
								dr["GUID"] = id_guid;
								ds.Tables[0].Rows.Add(dr);
							}
						}
						ScriptsListDatagrid.DataSource = ds;
						// Keying on GUID lets ScriptsListDatagrid_DeleteCommand read the script ID
						// from DataKeys by row index, without relying on the visible name.
						ScriptsListDatagrid.DataKeyField = "GUID";
						ScriptsListDatagrid.DataBind();
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the IP rules grid from the account's rule object. Every rule change and every
		/// switch in or out of edit mode calls it, because the grid is rebound from the account
		/// each time rather than kept in view state.
		/// </summary>
		private void UpdateIPRulesDatagrid()
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						BMFTPRealTimeStats.CUserIPRulesClass UserIPRules = 
							(BMFTPRealTimeStats.CUserIPRulesClass)User.GetIPRulesObject();
						if (UserIPRules != null)
						{
							object[] id_guids = (object[])UserIPRules.GetIPRulesList();
							DataSet ds = new DataSet("IPRules");

							ds.Tables.Add();
							ds.Tables[0].Columns.Add("Host IP Mask");
							ds.Tables[0].Columns.Add("Restriction Type");
							ds.Tables[0].Columns.Add("Enabled");
							ds.Tables[0].Columns.Add("GUID");

							foreach (string id_guid in id_guids)
							{
								if (id_guid.Length > 0)
								{
									DataRow dr = ds.Tables[0].NewRow();
									dr["Host IP Mask"] = UserIPRules.GetHostIPMask(id_guid);
									// Rule type 0 appears as "Allow" and any other value as
									// "Deny"; IPRulesDataGrid_UpdateCommand maps these strings
									// back to 0 and 1.
									dr["Restriction Type"] = (UserIPRules.GetRuleType(id_guid) == 0 ? "Allow" : "Deny");
									// The enable status is stored as the strings "True" and
									// "False", the same strings offered by the truefalse list
									// below.
									dr["Enabled"] = (UserIPRules.GetEnableStatus(id_guid) ? "True" : "False");
									dr["GUID"] = id_guid;
									ds.Tables[0].Rows.Add(dr);
								}
							}
							// The choice lists offer exactly the strings written into the rows and
							// compared in IPRulesDataGrid_UpdateCommand, so all three places must
							// use the same spelling.
							System.Collections.ArrayList choices = new System.Collections.ArrayList();
							choices.Add("Allow");
							choices.Add("Deny");
							System.Collections.ArrayList truefalse = new System.Collections.ArrayList();
							truefalse.Add("True");
							truefalse.Add("False");
							((MyCustomColumn.DropDownColumn)IPRulesDataGrid.Columns[1]).DataSource = choices;
							((MyCustomColumn.DropDownColumn)IPRulesDataGrid.Columns[2]).DataSource = truefalse;

							IPRulesDataGrid.DataSource = ds;
							// The GUID key is what the update and delete commands use to address a
							// rule; the row index is only a position in this binding.
							IPRulesDataGrid.DataKeyField = "GUID";
							IPRulesDataGrid.DataBind();
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the account named by the ProfileName parameter into every tab and caches the
		/// opened object in session. It runs only on the first, non-postback load. Later requests
		/// work on the cached object and on view state, so values changed by another process after
		/// this point are not picked up until the page is reopened.
		/// </summary>
		private void RefreshData()
		{
			// These defaults stay in place when the parameter is absent or the account fails to
			// open, so the editor stays hidden and only the message shows.
			EditUserSubTitleLabel.Text = "No user accounts to display and edit";
			UserEditTabStrip.Visible = UserEditMultiPage.Visible = false;
			if (Request.Params["ProfileName"] != null)
			{
				BMFTPRealTimeStats.CUserClass User = new BMFTPRealTimeStats.CUserClass();
				// Open reports failure by returning false; in that case nothing is cached and the
				// tabs stay hidden.
				if (User.Open("", Request.Params["ProfileName"]))
				{
					string curUser = "userobject:" + User.Profilename;
					// The key uses the opened account's Profilename, and every later handler
					// builds the same key from the ProfileName parameter or from NodeData.
					Session[curUser] = User;
					UserEditTabStrip.Visible = UserEditMultiPage.Visible = true;

					// "Default" is added first so that it can serve as the fallback selection
					// below.
					ListenAddressDropDownlist.Items.Add("Default");
					BMFTPRealTimeStats.CServerSettingsClass ServerSettings = 
						new BMFTPRealTimeStats.CServerSettingsClass();
					if (ServerSettings != null)
					{
						object[] interfaces = (object[])ServerSettings.GetAllInterfaces();
						foreach (string ip in interfaces)
						{
							ListenAddressDropDownlist.Items.Add(new ListItem(ip, ip));
						}
					}
					// When the saved listen address is not one of the server's interfaces (or is
					// empty), "Default" is selected instead of leaving no selection.
					if (ListenAddressDropDownlist.Items.FindByValue(User.CustomListenAddress) == null)
						ListenAddressDropDownlist.Items.FindByText("Default").Selected = true;
					else	
						ListenAddressDropDownlist.SelectedValue = User.CustomListenAddress;

					// Profile and group names are HTML-encoded because the label text is written
					// out as markup around the font tags.
					if (User.InGroup)
						EditUserSubTitleLabel.Text = "Editing account: [<font color=\"blue\">" + HttpUtility.HtmlEncode(User.Profilename) + "</font>] in group: [<font color=\"blue\">" + HttpUtility.HtmlEncode(User.GroupName) + "</font>]";
					else
						EditUserSubTitleLabel.Text = "Editing account: [<font color=\"blue\">" + HttpUtility.HtmlEncode(User.Profilename) + "</font>]";

					ProfileNameTextbox.Text = User.Profilename;
					LoginNameTextbox.Text = User.Username;
					ExpireCalendarPopup.SelectedDate = User.ExpiryDate;
					MaxUsersTextbox.Text = System.Convert.ToString(User.MaximumLogins);
					IdleTimeoutTextbox.Text = System.Convert.ToString(User.IdleTimeout);
					EmailAddressTextbox.Text = User.EmailAddress;
					DisableMsgTextbox.Text = User.DisabledMessage;
					MaxLoginsPerIPTextbox.Text = System.Convert.ToString(User.MaxSameIPLogin);
					PortTextbox.Text = System.Convert.ToString(User.CustomListenPort);
					// The bandwidth pairing here must match the pairing in SaveButton_Click:
					// UploadCapTextbox is read from and written to MaxDownloadBandwidth, and
					// DownloadCapTextbox to MaxUploadBandwidth, so values round-trip unchanged.
					UploadCapTextbox.Text = System.Convert.ToString(User.MaxDownloadBandwidth);
					DownloadCapTextbox.Text = System.Convert.ToString(User.MaxUploadBandwidth);
					RetryLimitTextbox.Text = System.Convert.ToString(User.ConnectionLoginAttempts);
					RetryIntervalTextbox.Text = System.Convert.ToString(User.ConnectionRetryInterval);
					TempBanIntervalTextbox.Text = System.Convert.ToString(User.BanInterval);
					ExpireDateCheckbox.Checked = User.UseExpireDate;
					MaxLoginsPerIPCheckbox.Checked = User.EnableMaxSameLoginIPCheck;
					AllowAnonymousCheckbox.Checked = User.AllowAnonymousAccess;
					HideHiddenCheckbox.Checked = User.HideHiddenFilesFolders;
					// This and the share-bandwidth line below are stored negated; see the field
					// comments.
					DisableAccountCheckbox.Checked = !User.EnableAccount;
					BypassServerMaxCheckbox.Checked = User.BypassServerMax;
					BlockFXPCheckbox.Checked = User.BlockFXP;
					OwnerCreateCheckbox.Checked = User.OwnerCreate;
					CustomListenCheckbox.Checked = User.EnableCustomListen;
					LimitBandwidthCheckbox.Checked = User.EnableBandwidthControl;
					ShareBandwidthCheckbox.Checked = !User.ShareBandwidth;
					BanIPCheckbox.Checked = User.HammerBan;
					GlobalPermBanCheckbox.Checked = User.GlobalPermBan;
					AllowIdleCheckbox.Checked = User.AllowIdling;
					IPRulesCheckbox.Checked = User.UseIPRules;
					BlockUnlistedMasksCheckbox.Checked = User.BlockUnlistedIPMasks;
					SiteAddUserCheckbox.Checked = User.SiteAddUser;
					SiteDelUserCheckbox.Checked = User.SiteDelUser;
					SiteChPassCheckbox.Checked = User.SiteChangePassword;
					SiteDisableUserCheckbox.Checked = User.SiteDisableUser;
					SiteEnableUserCheckbox.Checked = User.SiteEnableUser;
					SiteUserInfoCheckbox.Checked = User.SiteUserInfo;
					SiteCloseCheckbox.Checked = User.SiteClose;
					SiteOpenCheckbox.Checked = User.SiteOpen;
					SiteTimeCheckbox.Checked = User.SiteTime;
					SiteWhoCheckbox.Checked = User.SiteWho;
					SiteKickCheckbox.Checked = User.SiteKick;
					// Each numeric setting is selected by its string form, so for example a
					// BanType of 2 selects the item whose value is "2".
					HammerBanTypeDropdownlist.SelectedValue = 
						System.Convert.ToString(User.BanType);
					AntiIdleDropdownlist.SelectedValue = 
						System.Convert.ToString(User.IdleType);
					RatioProfileDropdownlist.SelectedValue = 
						System.Convert.ToString(User.RatioProperties);
					QuotaPropertiesDropdownlist.SelectedValue = 
						System.Convert.ToString(User.QuotaProperties);
					IPRulesProfileDropdownList.SelectedValue = 
						System.Convert.ToString(User.IPRulesProperties);
					ScriptPropertiesDropdownlist.SelectedValue = 
						System.Convert.ToString(User.ScriptProperties);
		

					// Impersonation and the authentication server are loaded only for OS
					// authentication; under local authentication those controls keep their markup
					// defaults.
					if (User.OSAuthentication)
					{
						AuthDropDownList.SelectedValue = "OS Authentication";
						ImpersonateCheckbox.Checked = User.EnableImpersonation;
						AuthServerTextbox.Text = User.AuthenticationServer;
					}
					else
						AuthDropDownList.SelectedValue = "Local Authentication";

					// The first flag that is true wins, in the order merge, account, parent; if
					// none is true the dropdown keeps its default selection.
					if (User.MergeAccountParentFolders)
						FolderProfileDropdownList.SelectedValue = "0";
					else if (User.UseAccountFolders)
						FolderProfileDropdownList.SelectedValue = "1";
					else if (User.UseParentFolders)
						FolderProfileDropdownList.SelectedValue = "2";

					// A null ratio object leaves the ratio controls at their markup defaults; the
					// quota block below behaves the same way.
					BMFTPRealTimeStats.CRatioClass Ratio = 
						(BMFTPRealTimeStats.CRatioClass)User.GetRatio();
					if (Ratio != null)
					{
						EnableRatioCheckbox.Checked = Ratio.Enable;
						UploadRatioTextbox.Text = 
							System.Convert.ToString(Ratio.UploadRatio);
						DownloadRatioTextbox.Text = 
							System.Convert.ToString(Ratio.DownloadRatio);
						RatioCreditsTextbox.Text = 
							System.Convert.ToString(Ratio.Credits);
						RatioUnitsDropdownlist.SelectedValue = 
							System.Convert.ToString(Ratio.Type);
					}

					BMFTPRealTimeStats.CQuotaClass Quota = 
						(BMFTPRealTimeStats.CQuotaClass)User.GetQuota();
					if (Quota != null)
					{
						EnableQuotaCheckbox.Checked = Quota.Enable;
						ShowQuotaUpdatesCheckbox.Checked = Quota.ShowQuotaUpdates;
						MaxQuotaTextbox.Text = System.Convert.ToString(Quota.MaximumQuota);
						QuotaTypeDropdownlist.SelectedValue = 
							System.Convert.ToString(Quota.Type);
					}

					// The tree is cleared so that a reload never shows nodes twice.
					FoldersTreeView.Nodes.Clear();

					// The top "FTP ROOT" node keeps the NodeData "ShowVirtualButtons" when there
					// is no root folder. That value splits into a single part, so every folder
					// handler ignores the node.
					Microsoft.Web.UI.WebControls.TreeNode parent = new Microsoft.Web.UI.WebControls.TreeNode();

					parent.Text = "FTP ROOT";
					parent.NodeData = "ShowVirtualButtons";
					parent.DefaultStyle.Add("color", "red");

					BMFTPRealTimeStats.CFolderClass RootFolder = 
						(BMFTPRealTimeStats.CFolderClass)User.GetRootFolder();
					if (RootFolder != null)
					{ 
						RootFolderTextbox.Text = RootFolder.PathName; 
						// The virtualbuttons branch of each handler never reads the ID field, but
						// it must still parse as an integer because Convert.ToInt32 runs on it
						// first.
						parent.NodeData = User.Profilename + ":virtualbuttons:0";

						Microsoft.Web.UI.WebControls.TreeNode rootnode = new Microsoft.Web.UI.WebControls.TreeNode();
						rootnode.Text = RootFolder.Alias;
						// For example, profile "ftpuser" with a root folder ID of 7 gives the
						// NodeData "ftpuser:root:7".
						rootnode.NodeData = User.Profilename + ":root:" + RootFolder.FolderID.ToString();

						Microsoft.Web.UI.WebControls.TreeNode specialfolders = new Microsoft.Web.UI.WebControls.TreeNode();
						specialfolders.Text = "Special Folders";
						// The group node carries the ID of the folder it belongs to;
						// AddSpecialFolderBtn_Click passes that ID to CreateSpecialFolder as the
						// parent.
						specialfolders.NodeData = User.Profilename + ":specialbuttons:" + RootFolder.FolderID.ToString();
						specialfolders.DefaultStyle.Add("color", "red");

						// Special folders are looked up by ID, and any ID for which
						// GetSpecialFolder returns null is left out of the tree.
						object[] sfids = (object[])User.GetSpecialFolders(RootFolder.FolderID);

						if (sfids.Length > 0)
						{
							foreach (int sfid in sfids)
							{
								BMFTPRealTimeStats.CFolderClass SpecialFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetSpecialFolder(sfid);
								if (SpecialFolder != null)
								{
									Microsoft.Web.UI.WebControls.TreeNode child =
										new Microsoft.Web.UI.WebControls.TreeNode();
									child.Text = SpecialFolder.PathName;
									child.NodeData = User.Profilename + ":special:" + SpecialFolder.FolderID.ToString();
									specialfolders.Nodes.Add(child);
								}
							}
						}

						Microsoft.Web.UI.WebControls.TreeNode mergefolders = new Microsoft.Web.UI.WebControls.TreeNode();
						mergefolders.Text = "Merged Folders";
						mergefolders.NodeData = User.Profilename + ":mergerootbuttons:" + RootFolder.FolderID.ToString();
						mergefolders.DefaultStyle.Add("color", "red");

						// Merge folders are identified by path strings rather than IDs, so the
						// node text is the path itself and the update and delete handlers pass
						// node.Text back to the folder object.
						object[] mergefids = (object[])RootFolder.GetMergeFolders();

						if (mergefids.Length > 0)
						{
							foreach (string mergefid in mergefids)
							{
								Microsoft.Web.UI.WebControls.TreeNode child =
									new Microsoft.Web.UI.WebControls.TreeNode();

								child.Text = mergefid;
								// A path such as D:\data gives "ftpuser:mergeroot:7:D:\data",
								// which splits into more than four parts. Handlers read only the
								// first three parts and take the path from node.Text, so the extra
								// colon does no harm.
								child.NodeData = User.Profilename + ":mergeroot:" + RootFolder.FolderID.ToString() + ":" + mergefid;
								mergefolders.Nodes.Add(child);
							}
						}

						rootnode.Nodes.Add(specialfolders);
						rootnode.Nodes.Add(mergefolders);
						
						parent.Nodes.Add(rootnode);
					}
					// Virtual folders are requested under the root folder's ID; with no root
					// folder the array is empty and the tree holds only the FTP ROOT node.
					object[] vfids = RootFolder == null ? new object[0] : (object[])User.GetVirtualFolders(RootFolder.FolderID);

					if (vfids.Length > 0)
					{
						foreach (int vfid in vfids)
						{
							BMFTPRealTimeStats.CFolderClass VirtualFolder = 
								(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(vfid);
							if (VirtualFolder != null)
							{			
								// Each virtual folder gets the same two red group children as the
								// root. AddVirtualFolderBtn_Click builds new virtual nodes in this
								// same shape, so the two places must stay in step.
								Microsoft.Web.UI.WebControls.TreeNode virtualnode = new Microsoft.Web.UI.WebControls.TreeNode();
								virtualnode.Text = VirtualFolder.Alias;
								virtualnode.NodeData = User.Profilename + ":virtual:" + VirtualFolder.FolderID.ToString();

								Microsoft.Web.UI.WebControls.TreeNode specialfolders = new Microsoft.Web.UI.WebControls.TreeNode();
								specialfolders.Text = "Special Folders";
								specialfolders.NodeData = User.Profilename + ":specialbuttons:" + VirtualFolder.FolderID.ToString();
								specialfolders.DefaultStyle.Add("color", "red");

								object[] sfids = (object[])User.GetSpecialFolders(VirtualFolder.FolderID);

								if (sfids.Length > 0)
								{
									foreach (int sfid in sfids)
									{
										BMFTPRealTimeStats.CFolderClass SpecialFolder = 
											(BMFTPRealTimeStats.CFolderClass)User.GetSpecialFolder(sfid);
										if (SpecialFolder != null)
										{
											Microsoft.Web.UI.WebControls.TreeNode child =
												new Microsoft.Web.UI.WebControls.TreeNode();
											child.Text = SpecialFolder.PathName;
											child.NodeData = User.Profilename + ":special:" + SpecialFolder.FolderID.ToString();											
											specialfolders.Nodes.Add(child);
										}
									}
								}

								Microsoft.Web.UI.WebControls.TreeNode mergefolders = new Microsoft.Web.UI.WebControls.TreeNode();
								mergefolders.Text = "Merged Folders";
								mergefolders.NodeData = User.Profilename + ":mergevirtualbuttons:" + VirtualFolder.FolderID.ToString();
								mergefolders.DefaultStyle.Add("color", "red");

								object[] mergefids = (object[])VirtualFolder.GetMergeFolders();

								if (mergefids.Length > 0)
								{
									foreach (string mergefid in mergefids)
									{
										Microsoft.Web.UI.WebControls.TreeNode child =
											new Microsoft.Web.UI.WebControls.TreeNode();

										child.Text = mergefid;
										child.NodeData = User.Profilename + ":mergevirtual:" + VirtualFolder.FolderID.ToString() + ":" + mergefid;
										mergefolders.Nodes.Add(child);
									}
								}

								virtualnode.Nodes.Add(specialfolders);
								virtualnode.Nodes.Add(mergefolders);
								
								// Virtual folder nodes are siblings of the root alias node,
								// directly under FTP ROOT.
								parent.Nodes.Add(virtualnode);
							}
						}
					}

					FoldersTreeView.Nodes.Add(parent);


					// Both grids read the session entry stored above, so they must run after it
					// has been set.
					UpdateIPRulesDatagrid();
					UpdateScriptsDatagrid();

					// Only scripts whose start type is 1 are offered for attaching; their GUIDs
					// become the item values.
					BMFTPRealTimeStats.CServerScriptsClass serverscripts = 
						new BMFTPRealTimeStats.CServerScriptsClass();
					if (serverscripts != null)
					{
						object[] id_guids = (object[])serverscripts.GetScriptsIDList();
						foreach (string guid in id_guids)
						{
							if (serverscripts.GetStartType(guid) == 1)
							{
								ListItem item = new ListItem(serverscripts.GetScriptName(guid));
								item.Value = guid;
								ScriptsDropdownlist.Items.Add(item);
							}
						}
					}
				}
				// This runs whenever the parameter is present, even after a failed open;
				// ControlsUpdate then applies only the checkbox-driven rules because it finds no
				// session entry.
				ControlsUpdate();
			}
		}

		/// <summary>
		/// Allows the request only when Session["Authenticated"] is true and the forms identity is
		/// authenticated. Otherwise it clears the flag, signs out and redirects to login.aspx. Here
		/// User means Page.User, because this method declares no local of that name.
		/// Response.Redirect(string) ends the response, so in a normal request callers never
		/// continue past a failed check.
		/// </summary>
		private bool CheckAuthentication()
		{
			// The null test comes first so that the bool cast runs only on a stored value.
			if (Session["Authenticated"] == null ||
				(bool)Session["Authenticated"] == false || User.Identity.IsAuthenticated == false)
			{
				Session["Authenticated"] = false; 
				FormsAuthentication.SignOut();
				Response.Redirect("login.aspx");
				return false;
			}
			return true;
		}

		/// <summary>
		/// The first check guards every load, postbacks included. The menu and account data load
		/// only on the first request; postbacks depend on view state for the controls and on the
		/// session entry for the account.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			CheckAuthentication();
			if(!this.Page.IsPostBack)
			{
				if (CheckAuthentication())
				{
					NavMenu.DataSource = Server.MapPath("menu.xml");
					NavMenu.DataBind();
					RefreshData();
				}
			}
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so the Load and button handlers are
			// attached before the page lifecycle raises those events.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.SaveButton.Click += new EventHandler (this.SaveButton_Click);
			this.CancelButton.Click += new EventHandler (this.CancelButton_Click);
			this.AddNewIPRuleButton.Click += new EventHandler (this.AddNewIPRuleButton_Click);
			this.AddScriptButton.Click += new EventHandler(this.AddScriptButton_Click);
			this.Load += new EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Re-evaluates enable states after any control that posts back on change, so a dependent
		/// field greys out or unlocks right away without a save.
		/// </summary>
		public void OnAutoUpdateControls(object sender, System.EventArgs e)
		{
			ControlsUpdate();
		}

		/// <summary>
		/// Shows the folder panel for the newly selected tree node, with controls narrowed to what
		/// that node type allows. Every selection starts from ResetFolderInfoControls, and only
		/// real folders and merge paths enable the update and delete buttons.
		/// </summary>
		public void OnFolderSelectionChange(object sender, Microsoft.Web.UI.WebControls.TreeViewSelectEventArgs e)
		{
			if (CheckAuthentication())
			{
				ResetFolderInfoControls();
				Microsoft.Web.UI.WebControls.TreeNode node = 
					FoldersTreeView.GetNodeFromIndex(e.NewNode);
				if (node != null)
				{
					string[] event_args = node.NodeData.Split(":".ToCharArray());
					// Nodes with fewer than three parts, such as the bare "ShowVirtualButtons"
					// root, leave the panel blank.
					if (event_args.Length >= 3)
					{
						string profile_name = event_args[0];
						string folder_type = event_args[1];
						// Convert.ToInt32 throws FormatException if the third part is not an
						// integer.
						int folder_id = System.Convert.ToInt32(event_args[2]);
						// The account comes from the node's own NodeData rather than from the
						// request parameter, so the session key depends on the Profilename used
						// when the tree was built.
						string curUser = "userobject:" + profile_name;
						if (Session[curUser] != null)
						{
							BMFTPRealTimeStats.CUserClass User = 
								(BMFTPRealTimeStats.CUserClass)Session[curUser];
							// The root folder can have its path and permissions edited but not its
							// alias, and it cannot be deleted.
							if (folder_type == "root")
							{
								BMFTPRealTimeStats.CFolderClass RootFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetRootFolder();
								FolderPathTextbox.Text = RootFolder.PathName;
								FolderAliasTextbox.Text = RootFolder.Alias;
								ListFolderPermCheckbox.Checked = 
									RootFolder.ListFolderPermission;
								CreateSubFolderPermCheckbox.Checked = 
									RootFolder.CreateFolderPermission;
								DeleteSubFolderPermCheckbox.Checked = 
									RootFolder.DeleteFolderPermission;
								DenyFolderAccessPermCheckbox.Checked = 
									RootFolder.DenyFolderPermission;
								ReadFilesPermCheckbox.Checked = 
									RootFolder.ReadFilePermission; 
								WriteFilesPermCheckbox.Checked = 
									RootFolder.WriteFilePermission;
								RenameFilesPermCheckbox.Checked = 
									RootFolder.RenameFilePermission;
								DeleteFilesPermCheckbox.Checked = 
									RootFolder.DeleteFilePermission;
								ResumeFileTransfersPermCheckbox.Checked = 
									RootFolder.AppendFilePermission;
								PassDownFlagsPermCheckbox.Checked =
									RootFolder.PassDownFlags;
								EnableFolderInfoControls();
								// These overrides come after EnableFolderInfoControls, which would
								// otherwise turn the alias back on and show the delete button.
								FolderAliasLabel.Enabled = 
									FolderAliasTextbox.Enabled = false;
								DeleteFolderBtn.Visible = false;
							}
							else if (folder_type == "virtual")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(folder_id);
								if (VirtualFolder != null)
								{
									FolderPathTextbox.Text = VirtualFolder.PathName;
									FolderAliasTextbox.Text = VirtualFolder.Alias;
									ListFolderPermCheckbox.Checked = 
										VirtualFolder.ListFolderPermission;
									CreateSubFolderPermCheckbox.Checked = 
										VirtualFolder.CreateFolderPermission;
									DeleteSubFolderPermCheckbox.Checked = 
										VirtualFolder.DeleteFolderPermission;
									DenyFolderAccessPermCheckbox.Checked = 
										VirtualFolder.DenyFolderPermission;
									ReadFilesPermCheckbox.Checked = 
										VirtualFolder.ReadFilePermission; 
									WriteFilesPermCheckbox.Checked = 
										VirtualFolder.WriteFilePermission;
									RenameFilesPermCheckbox.Checked = 
										VirtualFolder.RenameFilePermission;
									DeleteFilesPermCheckbox.Checked = 
										VirtualFolder.DeleteFilePermission;
									ResumeFileTransfersPermCheckbox.Checked =
										VirtualFolder.AppendFilePermission;
									PassDownFlagsPermCheckbox.Checked =
										VirtualFolder.PassDownFlags;
									EnableFolderInfoControls();
								}
							}
							else if (folder_type == "special")
							{
								BMFTPRealTimeStats.CFolderClass SpecialFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetSpecialFolder(folder_id);
								if (SpecialFolder != null)
								{
									FolderPathTextbox.Text = SpecialFolder.PathName;
									FolderAliasTextbox.Text = SpecialFolder.Alias;
									ListFolderPermCheckbox.Checked = 
										SpecialFolder.ListFolderPermission;
									CreateSubFolderPermCheckbox.Checked = 
										SpecialFolder.CreateFolderPermission;
									DeleteSubFolderPermCheckbox.Checked = 
										SpecialFolder.DeleteFolderPermission;
									DenyFolderAccessPermCheckbox.Checked = 
										SpecialFolder.DenyFolderPermission;
									ReadFilesPermCheckbox.Checked = 
										SpecialFolder.ReadFilePermission; 
									WriteFilesPermCheckbox.Checked = 
										SpecialFolder.WriteFilePermission;
									RenameFilesPermCheckbox.Checked = 
										SpecialFolder.RenameFilePermission;
									DeleteFilesPermCheckbox.Checked = 
										SpecialFolder.DeleteFilePermission;
									ResumeFileTransfersPermCheckbox.Checked =
										SpecialFolder.AppendFilePermission;
									PassDownFlagsPermCheckbox.Checked =
										SpecialFolder.PassDownFlags;
									// Special folders are shown by path only, so the alias box and
									// its label are hidden.
									EnableFolderInfoControls();
									FolderAliasTextbox.Enabled = FolderAliasTextbox.Visible = false;
									FolderAliasLabel.Enabled = FolderAliasLabel.Visible = false;
								}
							}
							else if (folder_type == "virtualbuttons")
							{
								// The group nodes carry no folder data themselves; they only
								// reveal the matching add buttons.
								VirtualFolderButtonsPH.Visible = true;
							}
							else if (folder_type == "specialbuttons")
							{
								SpecialFolderButtonsPH.Visible = true;
							}
							else if (folder_type == "mergerootbuttons" ||
								folder_type == "mergevirtualbuttons")
							{
								MergeFolderButtonsPH.Visible = true;
							}
							else if (folder_type == "mergeroot" ||
								folder_type == "mergevirtual")
							{
								// A merge entry is just a path, held in node.Text. The panel shows
								// the path alone, hides every permission and the alias, and keeps
								// update and delete usable.
								FolderPathTextbox.Text = node.Text;
								EnableFolderInfoControls();
								FolderPathTextbox.Enabled = FolderPathTextbox.Visible = true;
								FolderAliasTextbox.Enabled = FolderAliasTextbox.Visible = false;
								FolderPathLabel.Enabled = FolderPathLabel.Visible = true;
								FolderAliasLabel.Enabled = FolderAliasLabel.Visible = false;
								ListFolderPermCheckbox.Enabled = ListFolderPermCheckbox.Visible = false;
								CreateSubFolderPermCheckbox.Enabled = 
									CreateSubFolderPermCheckbox.Visible = false;
								DeleteSubFolderPermCheckbox.Enabled = 
									DeleteSubFolderPermCheckbox.Visible = false;
								DenyFolderAccessPermCheckbox.Enabled = 
									DenyFolderAccessPermCheckbox.Visible = false;
								ReadFilesPermCheckbox.Enabled = 
									ReadFilesPermCheckbox.Visible = false;
								WriteFilesPermCheckbox.Enabled = 
									WriteFilesPermCheckbox.Visible = false;
								RenameFilesPermCheckbox.Enabled = 
									RenameFilesPermCheckbox.Visible = false;
								DeleteFilesPermCheckbox.Enabled = 
									DeleteFilesPermCheckbox.Visible = false;
								ResumeFileTransfersPermCheckbox.Enabled = 
									ResumeFileTransfersPermCheckbox.Visible = false;
								PassDownFlagsPermCheckbox.Enabled =
									PassDownFlagsPermCheckbox.Visible = false;
								// Both buttons are re-enabled explicitly because
								// ResetFolderInfoControls turned them off at the start of this
								// handler.
								UpdateFolderBtn.Enabled = true;
								DeleteFolderBtn.Enabled = true;
								FolderPermissionsLabel.Visible = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the panel's values into the folder behind the currently selected tree node and
		/// updates the node's label to match. Changes go to objects reached through the
		/// session-held user; the only User.Save call on this page is in SaveButton_Click.
		/// </summary>
		public void UpdateFolderBtn_Click(object sender, System.EventArgs e)
		{
			if (CheckAuthentication())
			{
				Microsoft.Web.UI.WebControls.TreeNode node = 
					FoldersTreeView.GetNodeFromIndex(FoldersTreeView.SelectedNodeIndex);
				if (node != null)
				{
					string[] event_args = node.NodeData.Split(":".ToCharArray());
					if (event_args.Length >= 3)
					{
						string profile_name = event_args[0];
						string folder_type = event_args[1];
						int folder_id = System.Convert.ToInt32(event_args[2]);
						string curUser = "userobject:" + profile_name;
						if (Session[curUser] != null)
						{
							BMFTPRealTimeStats.CUserClass User = 
								(BMFTPRealTimeStats.CUserClass)Session[curUser];
							if (folder_type == "root")
							{
								BMFTPRealTimeStats.CFolderClass RootFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetRootFolder();
								// An empty path box keeps the folder's existing path instead of
								// clearing it.
								if (FolderPathTextbox.Text.Length > 0)
									RootFolder.PathName = FolderPathTextbox.Text;
								RootFolder.ListFolderPermission = 
									ListFolderPermCheckbox.Checked;
								RootFolder.CreateFolderPermission = 
									CreateSubFolderPermCheckbox.Checked;
								RootFolder.DeleteFolderPermission = 
									DeleteSubFolderPermCheckbox.Checked;
								RootFolder.DenyFolderPermission = 
									DenyFolderAccessPermCheckbox.Checked;
								RootFolder.ReadFilePermission =
									ReadFilesPermCheckbox.Checked; 
								RootFolder.WriteFilePermission =
									WriteFilesPermCheckbox.Checked;
								RootFolder.RenameFilePermission =
									RenameFilesPermCheckbox.Checked;
								RootFolder.DeleteFilePermission =
									DeleteFilesPermCheckbox.Checked;
								RootFolder.AppendFilePermission =
									ResumeFileTransfersPermCheckbox.Checked;
								RootFolder.PassDownFlags =
									PassDownFlagsPermCheckbox.Checked;
							}
							else if (folder_type == "virtual")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(folder_id);
								if (VirtualFolder != null)
								{
									if (FolderPathTextbox.Text.Length > 0)
										VirtualFolder.PathName = FolderPathTextbox.Text;
									// A new alias also renames the tree node; an empty alias box
									// leaves both the alias and the node label unchanged.
									if (FolderAliasTextbox.Text.Length > 0)
										node.Text = VirtualFolder.Alias = FolderAliasTextbox.Text;
									VirtualFolder.ListFolderPermission = 
										ListFolderPermCheckbox.Checked;
									VirtualFolder.CreateFolderPermission = 
										CreateSubFolderPermCheckbox.Checked;
									VirtualFolder.DeleteFolderPermission = 
										DeleteSubFolderPermCheckbox.Checked;
									VirtualFolder.DenyFolderPermission = 
										DenyFolderAccessPermCheckbox.Checked;
									VirtualFolder.ReadFilePermission =
										ReadFilesPermCheckbox.Checked; 
									VirtualFolder.WriteFilePermission =
										WriteFilesPermCheckbox.Checked;
									VirtualFolder.RenameFilePermission =
										RenameFilesPermCheckbox.Checked;
									VirtualFolder.DeleteFilePermission =
										DeleteFilesPermCheckbox.Checked;
									VirtualFolder.AppendFilePermission =
										ResumeFileTransfersPermCheckbox.Checked;
									VirtualFolder.PassDownFlags =
										PassDownFlagsPermCheckbox.Checked;
								}
							}
							else if (folder_type == "special")
							{
								BMFTPRealTimeStats.CFolderClass SpecialFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetSpecialFolder(folder_id);
								if (SpecialFolder != null)
								{
									// Special folders are labelled by path, so a new path renames
									// the node as well.
									if (FolderPathTextbox.Text.Length > 0)
										node.Text = SpecialFolder.PathName = FolderPathTextbox.Text;
									SpecialFolder.ListFolderPermission = 
										ListFolderPermCheckbox.Checked;
									SpecialFolder.CreateFolderPermission = 
										CreateSubFolderPermCheckbox.Checked;
									SpecialFolder.DeleteFolderPermission = 
										DeleteSubFolderPermCheckbox.Checked;
									SpecialFolder.DenyFolderPermission = 
										DenyFolderAccessPermCheckbox.Checked;
									SpecialFolder.ReadFilePermission =
										ReadFilesPermCheckbox.Checked; 
									SpecialFolder.WriteFilePermission =
										WriteFilesPermCheckbox.Checked;
									SpecialFolder.RenameFilePermission =
										RenameFilesPermCheckbox.Checked;
									SpecialFolder.DeleteFilePermission =
										DeleteFilesPermCheckbox.Checked;
									SpecialFolder.AppendFilePermission =
										ResumeFileTransfersPermCheckbox.Checked;
									SpecialFolder.PassDownFlags =
										PassDownFlagsPermCheckbox.Checked;
								}
							}
							else if (folder_type == "mergeroot")
							{
								BMFTPRealTimeStats.CFolderClass RootFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetRootFolder();
								// Renaming a merge entry is done as a delete of the old path
								// followed by an add of the new one. For example, changing D:\a to
								// D:\b removes D:\a, adds D:\b, and then rewrites both the node
								// text and its NodeData.
								if ((RootFolder != null) && (FolderPathTextbox.Text.Length > 0))
								{
									if (RootFolder.DeleteMergeFolder(node.Text))
									{
										if (RootFolder.AddMergeFolder(FolderPathTextbox.Text))
										{
											node.Text = FolderPathTextbox.Text;
											node.NodeData = User.Profilename + ":mergeroot:" +
												RootFolder.FolderID.ToString() + ":" +
												FolderPathTextbox.Text;
										}
										else
										{
											// If the new path cannot be added, the old path is
											// added back so that the folder keeps its merge entry,
											// and the node is left unchanged.
											RootFolder.AddMergeFolder(node.Text);
										}
									}
								}
							}
							else if (folder_type == "mergevirtual")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(folder_id);
								if ((VirtualFolder != null) && (FolderPathTextbox.Text.Length > 0))
								{
									if (VirtualFolder.DeleteMergeFolder(node.Text))
									{
										if (VirtualFolder.AddMergeFolder(FolderPathTextbox.Text))
										{
											node.Text = FolderPathTextbox.Text;
											node.NodeData = User.Profilename + ":mergevirtual:" +
												VirtualFolder.FolderID.ToString() + ":" +
												FolderPathTextbox.Text;
										}
										else
										{
											VirtualFolder.AddMergeFolder(node.Text);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes the selected virtual folder, special folder or merge entry, and removes its tree
		/// node only when the backend call reports success. Root folders and group nodes have no
		/// branch here and are left alone.
		/// </summary>
		public void DeleteFolderBtn_Click(object sender, System.EventArgs e)
		{
			if (CheckAuthentication())
			{
				Microsoft.Web.UI.WebControls.TreeNode node = 
					FoldersTreeView.GetNodeFromIndex(FoldersTreeView.SelectedNodeIndex);
				if (node != null)
				{
					string[] event_args = node.NodeData.Split(":".ToCharArray());
					if (event_args.Length >= 3)
					{
						string profile_name = event_args[0];
						string folder_type = event_args[1];
						int folder_id = System.Convert.ToInt32(event_args[2]);
						string curUser = "userobject:" + profile_name;
						if (Session[curUser] != null)
						{
							BMFTPRealTimeStats.CUserClass User = 
								(BMFTPRealTimeStats.CUserClass)Session[curUser];
							if (folder_type == "virtual")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(folder_id);
								// The folder is looked up first so that the ID is confirmed to be
								// a virtual folder before the generic User.DeleteFolder is called
								// with it.
								if (VirtualFolder != null)
								{
									if (User.DeleteFolder(folder_id))
									{
										node.Remove();
									}
								}
							}
							else if (folder_type == "special")
							{
								BMFTPRealTimeStats.CFolderClass SpecialFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetSpecialFolder(folder_id);
								if (SpecialFolder != null)
								{
									if (User.DeleteFolder(folder_id))
									{
										node.Remove();
									}
								}
							}
							else if (folder_type == "mergeroot")
							{
								BMFTPRealTimeStats.CFolderClass RootFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetRootFolder();
								if (RootFolder != null)
								{
									// Merge entries are removed by their path, taken from the node
									// text.
									if (RootFolder.DeleteMergeFolder(node.Text))
									{
										node.Remove();
									}
								}
							}
							else if (folder_type == "mergevirtual")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(folder_id);
								if (VirtualFolder != null)
								{
									if (VirtualFolder.DeleteMergeFolder(node.Text))
									{
										node.Remove();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a virtual folder named "New Folder" at the path in the defaultFolder app
		/// setting, and adds its node with the same two group children that RefreshData builds.
		/// </summary>
		public void AddVirtualFolderBtn_Click(object sender, System.EventArgs e)
		{
			if (CheckAuthentication())
			{
				Microsoft.Web.UI.WebControls.TreeNode node = 
					FoldersTreeView.GetNodeFromIndex(FoldersTreeView.SelectedNodeIndex);
				if (node != null)
				{
					string[] event_args = node.NodeData.Split(":".ToCharArray());
					if (event_args.Length >= 3)
					{
						string profile_name = event_args[0];
						string folder_type = event_args[1];
						int folder_id = System.Convert.ToInt32(event_args[2]);
						string curUser = "userobject:" + profile_name;
						if (Session[curUser] != null)
						{
							BMFTPRealTimeStats.CUserClass User = 
								(BMFTPRealTimeStats.CUserClass)Session[curUser];
						
							// Only the FTP ROOT node (type virtualbuttons) accepts new virtual
							// folders; any other selection does nothing.
							if (folder_type == "virtualbuttons")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.CreateVirtualFolder("New Folder",
										System.Configuration.ConfigurationSettings.AppSettings["defaultFolder"]);
								if (VirtualFolder != null)
								{
									Microsoft.Web.UI.WebControls.TreeNode newvirtualnode = new Microsoft.Web.UI.WebControls.TreeNode();
									newvirtualnode.Text = VirtualFolder.Alias;
									newvirtualnode.NodeData = User.Profilename + ":virtual:" + VirtualFolder.FolderID.ToString();

									Microsoft.Web.UI.WebControls.TreeNode specialfolders = new Microsoft.Web.UI.WebControls.TreeNode();
									specialfolders.Text = "Special Folders";
									specialfolders.NodeData = User.Profilename + ":specialbuttons:" + VirtualFolder.FolderID.ToString();
									specialfolders.DefaultStyle.Add("color", "red");

									Microsoft.Web.UI.WebControls.TreeNode mergefolders = new Microsoft.Web.UI.WebControls.TreeNode();
									mergefolders.Text = "Merged Folders";
									mergefolders.NodeData = User.Profilename + ":mergevirtualbuttons:" + VirtualFolder.FolderID.ToString();
									mergefolders.DefaultStyle.Add("color", "red");

									newvirtualnode.Nodes.Add(specialfolders);
									newvirtualnode.Nodes.Add(mergefolders);
								
									// The new node goes under the selected FTP ROOT node, beside
									// the existing virtual folders.
									node.Nodes.Add(newvirtualnode);
								}
							}							
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a special folder under the folder whose ID is carried by the selected "Special
		/// Folders" node, using the defaultFolder app setting as its path.
		/// </summary>
		public void AddSpecialFolderBtn_Click(object sender, System.EventArgs e)
		{
			if (CheckAuthentication())
			{
				Microsoft.Web.UI.WebControls.TreeNode node = 
					FoldersTreeView.GetNodeFromIndex(FoldersTreeView.SelectedNodeIndex);
				if (node != null)
				{
					string[] event_args = node.NodeData.Split(":".ToCharArray());
					if (event_args.Length >= 3)
					{
						string profile_name = event_args[0];
						string folder_type = event_args[1];
						int folder_id = System.Convert.ToInt32(event_args[2]);
						string curUser = "userobject:" + profile_name;
						if (Session[curUser] != null)
						{
							BMFTPRealTimeStats.CUserClass User = 
								(BMFTPRealTimeStats.CUserClass)Session[curUser];
							if (folder_type == "specialbuttons")
							{
								// folder_id here is the parent folder's ID taken from the
								// specialbuttons NodeData, not the ID of a special folder.
								BMFTPRealTimeStats.CFolderClass SpecialFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.CreateSpecialFolder(folder_id, 
										System.Configuration.ConfigurationSettings.AppSettings["defaultFolder"]);
								if (SpecialFolder != null)
								{
									Microsoft.Web.UI.WebControls.TreeNode newspecialnode = new Microsoft.Web.UI.WebControls.TreeNode();
									newspecialnode.Text = SpecialFolder.PathName;
									newspecialnode.NodeData = User.Profilename + ":special:" + SpecialFolder.FolderID.ToString();
								
									node.Nodes.Add(newspecialnode);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the defaultFolder app setting path as a merge entry to the root or virtual folder
		/// behind the selected "Merged Folders" node. The tree node is added only after the backend
		/// accepts the path.
		/// </summary>
		public void AddMergeFolderBtn_Click(object sender, System.EventArgs e)
		{
			if (CheckAuthentication())
			{
				Microsoft.Web.UI.WebControls.TreeNode node = 
					FoldersTreeView.GetNodeFromIndex(FoldersTreeView.SelectedNodeIndex);
				if (node != null)
				{
					string[] event_args = node.NodeData.Split(":".ToCharArray());
					if (event_args.Length >= 3)
					{
						string profile_name = event_args[0];
						string folder_type = event_args[1];
						int folder_id = System.Convert.ToInt32(event_args[2]);
						string curUser = "userobject:" + profile_name;
						if (Session[curUser] != null)
						{
							BMFTPRealTimeStats.CUserClass User = 
								(BMFTPRealTimeStats.CUserClass)Session[curUser];
							if (folder_type == "mergerootbuttons")
							{
								BMFTPRealTimeStats.CFolderClass RootFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetRootFolder();
								if (RootFolder != null)
								{
									string defaultFolder =
										System.Configuration.ConfigurationSettings.AppSettings["defaultFolder"];

									// A failed add returns early, so the tree never shows a merge
									// entry that the folder does not hold.
									if (!RootFolder.AddMergeFolder(defaultFolder))
										return;

									Microsoft.Web.UI.WebControls.TreeNode newmergenode = new Microsoft.Web.UI.WebControls.TreeNode();
									newmergenode.Text = defaultFolder;
									newmergenode.NodeData = User.Profilename + ":mergeroot:" +
										RootFolder.FolderID.ToString() + ":" +
										defaultFolder;

									node.Nodes.Add(newmergenode);
								}
							}
							else if (folder_type == "mergevirtualbuttons")
							{
								BMFTPRealTimeStats.CFolderClass VirtualFolder = 
									(BMFTPRealTimeStats.CFolderClass)User.GetVirtualFolder(folder_id);
								if (VirtualFolder != null)
								{
									string defaultFolder =
										System.Configuration.ConfigurationSettings.AppSettings["defaultFolder"];

									if (!VirtualFolder.AddMergeFolder(defaultFolder))
										return;

									Microsoft.Web.UI.WebControls.TreeNode newmergenode = new Microsoft.Web.UI.WebControls.TreeNode();
									newmergenode.Text = defaultFolder;
									newmergenode.NodeData = User.Profilename + ":mergevirtual:" +
										VirtualFolder.FolderID.ToString() + ":" +
										defaultFolder;

									node.Nodes.Add(newmergenode);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies every account field from the controls into the session-held user, saves it,
		/// clears the cached copies and leaves for users.aspx. Inside this method Server is the
		/// local CServerClass, which hides Page.Server.
		/// </summary>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			BMFTPRealTimeStats.CServerClass Server = new BMFTPRealTimeStats.CServerClass();

			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						// Nothing is copied unless every number field holds a whole number.
						if (!Utility.HoldNumbers(MaxUsersTextbox, IdleTimeoutTextbox, MaxLoginsPerIPTextbox, PortTextbox, UploadCapTextbox,
							DownloadCapTextbox, RetryLimitTextbox, RetryIntervalTextbox, TempBanIntervalTextbox, UploadRatioTextbox,
							DownloadRatioTextbox, RatioCreditsTextbox, MaxQuotaTextbox))
						{
							// Returning here keeps the session object unchanged and the page open,
							// so the values can be corrected and saved again.
							EditUserSubTitleLabel.Text = "Not saved: the number fields need whole numbers";
							return;
						}
						User.Profilename = ProfileNameTextbox.Text;
						User.Username = LoginNameTextbox.Text;
						// The password changes only when something was typed; an empty box keeps
						// the current one.
						if (PasswordTextbox.Text.Length > 0)
							User.ChangePassword(PasswordTextbox.Text);
						User.ExpiryDate = ExpireCalendarPopup.SelectedDate;
						User.MaximumLogins = System.Convert.ToInt32(MaxUsersTextbox.Text);
						User.IdleTimeout = System.Convert.ToInt32(IdleTimeoutTextbox.Text);
						User.EmailAddress = EmailAddressTextbox.Text;
						User.DisabledMessage = DisableMsgTextbox.Text;
						User.MaxSameIPLogin = System.Convert.ToInt32(MaxLoginsPerIPTextbox.Text);
						User.CustomListenAddress = ListenAddressDropDownlist.SelectedValue;
						User.CustomListenPort = System.Convert.ToInt32(PortTextbox.Text);
						// The text box to property pairing is the same as in RefreshData, so a
						// value that is loaded and saved unchanged stays in the same property.
						User.MaxDownloadBandwidth = System.Convert.ToInt32(UploadCapTextbox.Text);
						User.MaxUploadBandwidth = System.Convert.ToInt32(DownloadCapTextbox.Text);
						User.ConnectionLoginAttempts = System.Convert.ToInt32(RetryLimitTextbox.Text);
						User.ConnectionRetryInterval = System.Convert.ToInt32(RetryIntervalTextbox.Text);
						User.BanInterval = System.Convert.ToInt32(TempBanIntervalTextbox.Text);
						User.UseExpireDate = ExpireDateCheckbox.Checked;
						User.EnableMaxSameLoginIPCheck = MaxLoginsPerIPCheckbox.Checked;
						User.AllowAnonymousAccess = AllowAnonymousCheckbox.Checked;
						User.HideHiddenFilesFolders = HideHiddenCheckbox.Checked;
						// Both of these inverted checkboxes are negated again here, matching the
						// negation done in RefreshData.
						User.EnableAccount = !DisableAccountCheckbox.Checked;
						User.BypassServerMax = BypassServerMaxCheckbox.Checked;
						User.BlockFXP = BlockFXPCheckbox.Checked;
						User.OwnerCreate = OwnerCreateCheckbox.Checked;
						User.EnableCustomListen = CustomListenCheckbox.Checked;
						User.EnableBandwidthControl = LimitBandwidthCheckbox.Checked;
						User.ShareBandwidth = !ShareBandwidthCheckbox.Checked;
						User.HammerBan = BanIPCheckbox.Checked;
						User.GlobalPermBan = GlobalPermBanCheckbox.Checked;
						User.AllowIdling = AllowIdleCheckbox.Checked;
						User.UseIPRules = IPRulesCheckbox.Checked;
						User.BlockUnlistedIPMasks = BlockUnlistedMasksCheckbox.Checked;
						User.SiteAddUser = SiteAddUserCheckbox.Checked;
						User.SiteDelUser = SiteDelUserCheckbox.Checked;
						User.SiteChangePassword = SiteChPassCheckbox.Checked;
						User.SiteDisableUser = SiteDisableUserCheckbox.Checked;
						User.SiteEnableUser = SiteEnableUserCheckbox.Checked;
						User.SiteUserInfo = SiteUserInfoCheckbox.Checked;
						User.SiteClose = SiteCloseCheckbox.Checked;
						User.SiteOpen = SiteOpenCheckbox.Checked;
						User.SiteTime = SiteTimeCheckbox.Checked;
						User.SiteWho = SiteWhoCheckbox.Checked;
						User.SiteKick = SiteKickCheckbox.Checked;
						User.BanType = 
							System.Convert.ToInt32(HammerBanTypeDropdownlist.SelectedValue);
						User.IdleType = 
							System.Convert.ToInt32(AntiIdleDropdownlist.SelectedValue);
						User.RatioProperties = 
							System.Convert.ToInt32(RatioProfileDropdownlist.SelectedValue);
						User.QuotaProperties = 
							System.Convert.ToInt32(QuotaPropertiesDropdownlist.SelectedValue);
						User.IPRulesProperties = 
							System.Convert.ToInt32(IPRulesProfileDropdownList.SelectedValue);
						User.ScriptProperties = 
							System.Convert.ToInt32(ScriptPropertiesDropdownlist.SelectedValue);
		
						// Choosing local authentication clears only the OSAuthentication flag and
						// leaves the stored impersonation and server values as they were.
						if (string.Compare(AuthDropDownList.SelectedValue, 
							"OS Authentication", true) == 0)
						{
							User.OSAuthentication = true;
							User.EnableImpersonation = ImpersonateCheckbox.Checked;
							User.AuthenticationServer = AuthServerTextbox.Text;
						}
						else 
							User.OSAuthentication = false;

						// Only the flag that matches the selected value is set to true; the other
						// two flags are not assigned here.
						if (FolderProfileDropdownList.SelectedValue == "0")
							User.MergeAccountParentFolders = true;
						else if (FolderProfileDropdownList.SelectedValue == "1")
							User.UseAccountFolders = true;
						else if (FolderProfileDropdownList.SelectedValue == "2")
							User.UseParentFolders = true;
					
						// A null ratio object skips the ratio fields, and the same applies to the
						// quota object below.
						BMFTPRealTimeStats.CRatioClass Ratio = 
							(BMFTPRealTimeStats.CRatioClass)User.GetRatio();
						if (Ratio != null)
						{
							Ratio.Enable = EnableRatioCheckbox.Checked;
							Ratio.UploadRatio = 
								System.Convert.ToInt32(UploadRatioTextbox.Text);
							Ratio.DownloadRatio = 
								System.Convert.ToInt32(DownloadRatioTextbox.Text);
							Ratio.Credits = 
								System.Convert.ToInt32(RatioCreditsTextbox.Text);
							Ratio.Type = 
								System.Convert.ToInt32(RatioUnitsDropdownlist.SelectedValue);
						}

						BMFTPRealTimeStats.CQuotaClass Quota = 
							(BMFTPRealTimeStats.CQuotaClass)User.GetQuota();
						if (Quota != null)
						{
							Quota.Enable = EnableQuotaCheckbox.Checked;
							Quota.ShowQuotaUpdates = ShowQuotaUpdatesCheckbox.Checked;
							Quota.MaximumQuota = 
								System.Convert.ToInt32(MaxQuotaTextbox.Text);
							Quota.Type = 
								System.Convert.ToInt32(QuotaTypeDropdownlist.SelectedValue);
						}
	
						// Save runs before the session entry and the server's user cache are
						// cleared, so the cache is emptied only after the new values have been
						// written.
						User.Save();
						User = null;

						// Clearing the entry means a later visit reopens the account from storage
						// instead of reusing this object.
						Session[curUser] = null;
						Server.ClearUserDBCache();

						Thread.Sleep(2000); // Give it a few seconds to get all the updates! 

						// Response.Redirect(string) ends the response, so nothing runs after this
						// line.
						Response.Redirect("./users.aspx");
					}
					else
					{
						// All three fallback branches hide the editor and show the same message
						// when there is no parameter, no session entry or no user object.
						EditUserSubTitleLabel.Text = "No user accounts to save";
						UserEditTabStrip.Visible = UserEditMultiPage.Visible = false;
					}
				}
				else
				{
					EditUserSubTitleLabel.Text = "No user accounts to save";
					UserEditTabStrip.Visible = UserEditMultiPage.Visible = false;
				}
			}
			else
			{
				EditUserSubTitleLabel.Text = "No user accounts to save";
				UserEditTabStrip.Visible = UserEditMultiPage.Visible = false;
			}
		}

		/// <summary>
		/// The session entry is left in place. The next first load of the page overwrites it with a
		/// freshly opened account, so any edits made to the cached object are not carried over.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("./users.aspx");
		}

		/// <summary>
		/// Applies the edited row's host mask, rule type and enable status to the rule with that
		/// row's GUID, then leaves edit mode and rebinds the grid.
		/// </summary>
		public void IPRulesDataGrid_UpdateCommand(object source, DataGridCommandEventArgs e)
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						BMFTPRealTimeStats.CUserIPRulesClass UserIPRules = 
							(BMFTPRealTimeStats.CUserIPRulesClass)User.GetIPRulesObject();
						if (UserIPRules != null)
						{
							// The GUID comes from DataKeys, which UpdateIPRulesDatagrid filled
							// through DataKeyField.
							string id_guid = IPRulesDataGrid.DataKeys[e.Item.ItemIndex].ToString();
							// In edit mode each cell's first control is the editor: a text box for
							// the mask and dropdowns for the two choice columns.
							TextBox hostip = (TextBox)e.Item.Cells[0].Controls[0];
							DropDownList ruletype = (DropDownList)e.Item.Cells[1].Controls[0];
							DropDownList enablestatus = (DropDownList)e.Item.Cells[2].Controls[0];

							UserIPRules.SetHostIPMask(id_guid, hostip.Text);
							// The matches ignore case, and a value other than allow/deny or
							// true/false leaves that setting unchanged.
							if (string.Compare(ruletype.SelectedValue, "deny", true) == 0)
								UserIPRules.SetRuleType(id_guid, 1);
							if (string.Compare(ruletype.SelectedValue, "allow", true) == 0)
								UserIPRules.SetRuleType(id_guid, 0);
							if (string.Compare(enablestatus.SelectedValue, "true", true) == 0)
								UserIPRules.SetEnableStatus(id_guid, true);
							if (string.Compare(enablestatus.SelectedValue, "false", true) == 0)
								UserIPRules.SetEnableStatus(id_guid, false);

							// Setting -1 leaves edit mode before the rebind, so the grid comes
							// back read-only.
							IPRulesDataGrid.EditItemIndex = -1;
							UpdateIPRulesDatagrid();
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts the clicked row into edit mode; the rebind is needed so that the edit controls are
		/// created.
		/// </summary>
		public void IPRulesDataGrid_EditCommand(object source, DataGridCommandEventArgs e)
		{
			IPRulesDataGrid.EditItemIndex = e.Item.ItemIndex;
			UpdateIPRulesDatagrid();
		}

		/// <summary>
		/// Deletes the rule keyed by the clicked row's GUID and rebinds, so later row indexes line
		/// up with the remaining rules.
		/// </summary>
		public void IPRulesDataGrid_DeleteCommand(object source, DataGridCommandEventArgs e) 
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						BMFTPRealTimeStats.CUserIPRulesClass UserIPRules = 
							(BMFTPRealTimeStats.CUserIPRulesClass)User.GetIPRulesObject();
						if (UserIPRules != null)
						{
							UserIPRules.RemoveIPRule(IPRulesDataGrid.DataKeys[e.Item.ItemIndex].ToString());
							UpdateIPRulesDatagrid();
						}
						
					}
				}
			}
		}
		
		/// <summary>
		/// Drops the row's edits without touching the rule and rebinds the grid read-only.
		/// </summary>
		public void IPRulesDataGrid_CancelCommand(object source, DataGridCommandEventArgs e)
		{
			IPRulesDataGrid.EditItemIndex = -1;
			UpdateIPRulesDatagrid();
		}

		/// <summary>
		/// Adds a placeholder rule for the host "new.domain.entry.edit.me" with rule type 0, which
		/// the grid shows as Allow, and rebinds so that it appears for editing.
		/// </summary>
		private void AddNewIPRuleButton_Click(object sender, System.EventArgs e)
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						BMFTPRealTimeStats.CUserIPRulesClass UserIPRules =
							(BMFTPRealTimeStats.CUserIPRulesClass)User.GetIPRulesObject();
						if (UserIPRules != null)
						{
							UserIPRules.AddIPRule("new.domain.entry.edit.me", 0, false);
							UpdateIPRulesDatagrid();
						}
					}
				}
			}
		}

		/// <summary>
		/// Detaches the script whose GUID is keyed on the clicked row, then rebinds the script
		/// list.
		/// </summary>
		public void ScriptsListDatagrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						User.RemoveScriptID(ScriptsListDatagrid.DataKeys[e.Item.ItemIndex].ToString());
						UpdateScriptsDatagrid();
					}
				}
			}
		}

		/// <summary>
		/// Attaches the script whose GUID is selected in ScriptsDropdownlist to the session-held
		/// user and rebinds the list so the new name appears.
		/// </summary>
		private void AddScriptButton_Click(Object sender, EventArgs e)
		{
			if (Request.Params["ProfileName"] != null)
			{
				string curUser = "userobject:" + Request.Params["ProfileName"];
				if (Session[curUser] != null)
				{
					BMFTPRealTimeStats.CUserClass User = (BMFTPRealTimeStats.CUserClass)Session[curUser];
					if (User != null)
					{
						User.AddScriptID(ScriptsDropdownlist.SelectedValue);
						UpdateScriptsDatagrid();
					}
				}
			}
		}
	}
}
