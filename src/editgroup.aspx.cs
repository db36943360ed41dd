/*
 * Loads one FTP group named by the GroupName request parameter, shows its settings in tabbed
 * controls and writes edits back to it. On the first GET, RefreshData opens the group and stores
 * the live object in Session under "groupobject:" plus the name. It then fills the fields, the
 * folder tree, the IP rule grid and the scripts grid. Every later handler fetches that same
 * session object and changes it in place. Folder tree nodes carry a colon-separated NodeData
 * string (group, node type, folder ID and, for merge entries, the path), which the selection and
 * button handlers split to decide what to show or change. SaveButton_Click copies the form into
 * the group, calls Save, drops the session entry and returns to groups.aspx.
 */
namespace PelbeLix
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Configuration;
	using System.Threading;
	using MyCustomColumn;
	using BMFTPRealTimeStats;
	using eWorld.UI;
	using Microsoft.Web.UI.WebControls;
	using TreeNode = Microsoft.Web.UI.WebControls.TreeNode;

	/// <summary>
	/// The class holds no fields besides its controls, so state between postbacks lives only in
	/// those controls and in the session group object. Every request passes CheckAuthentication in
	/// Page_Load before anything else runs.
	/// </summary>
	public class editgroup : Page
	{
		// Labels...
		protected System.Web.UI.WebControls.Label Label1;
		// Nav menu...
		protected skmMenu.Menu NavMenu;	
		// Right side buttons...
		protected LinkButton SaveButton;
		// Tabstrip Stuff...
		protected Microsoft.Web.UI.WebControls.TabStrip GroupEditTabStrip;
		protected Microsoft.Web.UI.WebControls.MultiPage GroupEditMultiPage;
		protected Label EditGroupSubTitleLabel;
		protected LinkButton CancelButton;
		//
		// Ctrls...
		//
		protected Label AuthServerLabel, PortLabel, UploadCapLabel, UploadCapUnitsLabel;
		protected Label DownloadCapLabel, DownloadCapUnitsLabel, BanIPLabel1, BanIPLabel2;
		protected Label HammerBanLabel, TempBanIntervalLabel1, TempBanIntervalLabel2, AntiIdleLabel;
		protected Label UploadRatioLabel, DownloadRatioLabel, RatioCreditsLabel, RatioUnitsLabel;
		protected Label MaxQuotaLabel, QuotaTypeLabel, FolderAliasLabel, FolderPathLabel, FolderPermissionsLabel;
		protected CheckBox LogFileTransfersCheckbox, ExpireDateCheckbox, ImpersonateCheckbox;
		protected CheckBox MaxLoginsPerIPCheckbox, AllowAnonymousCheckbox, HideHiddenCheckbox;
		protected CheckBox DisableAccountCheckbox, BlockFXPCheckbox, OwnerCreateCheckbox;
		protected CheckBox CustomListenCheckbox, LimitBandwidthCheckbox, ShareBandwidthCheckbox;
		protected CheckBox BanIPCheckbox, GlobalPermBanCheckbox, AllowIdleCheckbox, EnableRatioCheckbox;
		protected CheckBox EnableQuotaCheckbox, ShowQuotaUpdatesCheckbox, IPRulesCheckbox, BlockUnlistedMasksCheckbox;
		protected CheckBox SiteAddUserCheckbox, SiteDelUserCheckbox, SiteChPassCheckbox, SiteDisableUserCheckbox, SiteEnableUserCheckbox;
		protected CheckBox SiteUserInfoCheckbox, SiteCloseCheckbox, SiteOpenCheckbox, SiteTimeCheckbox, SiteWhoCheckbox, SiteKickCheckbox;
		protected CheckBox ListFolderPermCheckbox, CreateSubFolderPermCheckbox, DeleteSubFolderPermCheckbox;
		protected CheckBox DenyFolderAccessPermCheckbox, ReadFilesPermCheckbox, WriteFilesPermCheckbox, RenameFilesPermCheckbox;
		protected CheckBox DeleteFilesPermCheckbox, ResumeFileTransfersPermCheckbox, PassDownFlagsPermCheckbox;
		protected CheckBox AutoCreateGroupAccountFoldersCheckBox, VirtualFolderConfigCheckBox;
		protected TextBox MaxUsersTextbox, IdleTimeoutTextbox, DisableMsgTextbox, MaxLoginsPerIPTextbox;
		protected TextBox PortTextbox, UploadCapTextbox, DownloadCapTextbox, RetryLimitTextbox;
		protected TextBox RetryIntervalTextbox, TempBanIntervalTextbox;
		protected TextBox UploadRatioTextbox, DownloadRatioTextbox, RatioCreditsTextbox, MaxQuotaTextbox;
		protected TextBox FolderAliasTextbox, FolderPathTextbox;
		protected TextBox GroupNameTextbox, VirtualFolderNameTextbox;
		protected DropDownList AuthDropDownList, HammerBanTypeDropdownlist, AntiIdleDropdownlist;
		protected DropDownList RatioUnitsDropdownlist, QuotaTypeDropdownlist;
		protected DropDownList ListenAddressDropDownlist, MaxUsersConfigDropDownList;
		protected DropDownList ScriptsDropdownlist;
		protected LinkButton UpdateFolderBtn, DeleteFolderBtn;
		protected System.Web.UI.WebControls.Button AddVirtualFolderBtn;
		protected System.Web.UI.WebControls.Button AddSpecialFolderBtn;
		protected System.Web.UI.WebControls.Button AddMergeFolderBtn;
		protected System.Web.UI.WebControls.Button AddNewIPRuleButton;
		protected System.Web.UI.WebControls.Button AddScriptButton;
		protected System.Web.UI.WebControls.DataGrid IPRulesDataGrid;
		protected System.Web.UI.WebControls.DataGrid ScriptsListDatagrid;
		/// <summary>
		/// OnFolderSelectionChange shows at most one of these four placeholders at a time.
		/// FolderPropertiesPH holds the editable folder fields, and the other three are revealed
		/// for the matching button node types in the tree.
		/// </summary>
		protected PlaceHolder FolderPropertiesPH, VirtualFolderButtonsPH, SpecialFolderButtonsPH, MergeFolderButtonsPH;
		protected CalendarPopup ExpireCalendarPopup;		
		protected Microsoft.Web.UI.WebControls.TreeView FoldersTreeView;

		/// <summary>
		/// Sets each dependent control's Enabled state from its governing checkbox, so it must run
		/// after those checkboxes hold their final values. RefreshData calls it last, and
		/// OnAutoUpdateControls calls it again on each change. For example, with BanIPCheckbox
		/// unchecked, both retry boxes and their two labels are disabled. The anti-idle pair is the
		/// one inverted case: its list can be used only while idling is not allowed.
		/// </summary>
		private void ControlsUpdate()
		{
			// General Options...
			MaxLoginsPerIPTextbox.Enabled									= MaxLoginsPerIPCheckbox.Checked;
			DisableMsgTextbox.Enabled										= DisableAccountCheckbox.Checked;
			// Advanced Options...
			ListenAddressDropDownlist.Enabled = PortTextbox.Enabled = PortLabel.Enabled		= CustomListenCheckbox.Checked;
			// ShareBandwidthCheckbox is governed by LimitBandwidthCheckbox together with the two
			// cap boxes, so sharing can only be toggled while a bandwidth limit is on.
			UploadCapTextbox.Enabled = DownloadCapTextbox.Enabled = ShareBandwidthCheckbox.Enabled = LimitBandwidthCheckbox.Checked;
			UploadCapLabel.Enabled = UploadCapUnitsLabel.Enabled							= LimitBandwidthCheckbox.Checked;
			DownloadCapLabel.Enabled = DownloadCapUnitsLabel.Enabled						= LimitBandwidthCheckbox.Checked;
			RetryLimitTextbox.Enabled = BanIPLabel1.Enabled = RetryIntervalTextbox.Enabled = BanIPLabel2.Enabled	= BanIPCheckbox.Checked;
			AntiIdleLabel.Enabled = AntiIdleDropdownlist.Enabled							= !AllowIdleCheckbox.Checked;
			// Credits and Points Options...
			UploadRatioLabel.Enabled = UploadRatioTextbox.Enabled							= EnableRatioCheckbox.Checked;
			DownloadRatioLabel.Enabled = DownloadRatioTextbox.Enabled						= EnableRatioCheckbox.Checked;
			RatioCreditsLabel.Enabled = RatioCreditsTextbox.Enabled							= EnableRatioCheckbox.Checked;
			RatioUnitsLabel.Enabled = RatioUnitsDropdownlist.Enabled						= EnableRatioCheckbox.Checked;
			MaxQuotaLabel.Enabled = MaxQuotaTextbox.Enabled									= EnableQuotaCheckbox.Checked;
			ShowQuotaUpdatesCheckbox.Enabled = QuotaTypeLabel.Enabled = QuotaTypeDropdownlist.Enabled	= EnableQuotaCheckbox.Checked;
			// IP Rules...
			AddNewIPRuleButton.Enabled = IPRulesDataGrid.Enabled = BlockUnlistedMasksCheckbox.Enabled = IPRulesCheckbox.Checked;
		}

		/// <summary>
		/// Returns the folder panel to a blank state before each new tree selection. All
		/// placeholders are hidden, path and alias are emptied and disabled, and every permission
		/// box is unchecked and disabled. The Visible=true lines undo the hiding that the special
		/// and merge branches of OnFolderSelectionChange apply, so a field hidden for one node type
		/// shows again for the next.
		/// </summary>
		private void ResetFolderInfoControls()
		{
			FolderPropertiesPH.Visible = VirtualFolderButtonsPH.Visible = SpecialFolderButtonsPH.Visible = false;
			MergeFolderButtonsPH.Visible = false;
			FolderPathTextbox.Text = FolderAliasTextbox.Text = "";
			FolderPathTextbox.Enabled = FolderAliasTextbox.Enabled = false;
			FolderPathTextbox.Visible = FolderAliasTextbox.Visible = true;
			FolderPathLabel.Enabled = FolderAliasLabel.Enabled = false;
			FolderPathLabel.Visible = FolderAliasLabel.Visible = true;
			FolderPermissionsLabel.Visible = false;
			// Each permission box is both unchecked and disabled, so node types that never refill
			// them, such as the button nodes, show no values left over from a previous selection.
			ListFolderPermCheckbox.Enabled = ListFolderPermCheckbox.Checked = false;
			CreateSubFolderPermCheckbox.Enabled = CreateSubFolderPermCheckbox.Checked = false;
			DeleteSubFolderPermCheckbox.Enabled = DeleteSubFolderPermCheckbox.Checked = false;
			DenyFolderAccessPermCheckbox.Enabled = DenyFolderAccessPermCheckbox.Checked = false;
			ReadFilesPermCheckbox.Enabled = ReadFilesPermCheckbox.Checked = false;
			WriteFilesPermCheckbox.Enabled = WriteFilesPermCheckbox.Checked = false;
			RenameFilesPermCheckbox.Enabled = RenameFilesPermCheckbox.Checked = false;
			DeleteFilesPermCheckbox.Enabled = DeleteFilesPermCheckbox.Checked = false;
			ResumeFileTransfersPermCheckbox.Enabled = ResumeFileTransfersPermCheckbox.Checked = false;
			PassDownFlagsPermCheckbox.Enabled = PassDownFlagsPermCheckbox.Checked = false;
			UpdateFolderBtn.Enabled = DeleteFolderBtn.Enabled = false;
		}

		/// <summary>
		/// Opens the property panel for an editable folder node. It shows FolderPropertiesPH, hides
		/// the three add-button placeholders, and turns on the path, alias, all permission boxes
		/// and both buttons. Callers fill the values first and then switch off whatever their node
		/// type may not change. For example, the root branch disables the alias and hides Delete
		/// right after calling this.
		/// </summary>
		private void EnableFolderInfoControls()
		{
			FolderPropertiesPH.Visible = true;
			MergeFolderButtonsPH.Visible = SpecialFolderButtonsPH.Visible = VirtualFolderButtonsPH.Visible = false;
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
		/// Rebuilds the group's scripts grid from the session group. Each non-empty ID from
		/// GetScriptsIDList becomes a row holding the name looked up on a new CServerScriptsClass
		/// plus the ID itself. Nothing happens if GroupName is absent or no group is stored under
		/// its key.
		/// </summary>
		private void UpdateScriptsDatagrid()
		{
			if (Request.Params["GroupName"] != null)
			{
				string objectName = "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CServerScriptsClass ScriptsObject = new CServerScriptsClass();
					CGroupClass GroupObject = (CGroupClass)Session[objectName];

					if (GroupObject != null && ScriptsObject != null)
					{                        
						object[] ScriptList = (object[])GroupObject.GetScriptsIDList();

						DataSet dSet = new DataSet("Scripts");
						dSet.Tables.Add();

						dSet.Tables[0].Columns.Add("Script Name");
						dSet.Tables[0].Columns.Add("GUID");

						foreach (string sID in ScriptList)
						{                          
							// Empty IDs are skipped, so a list of "" and "a" yields a single row.
							if (sID.Length > 0) 
							{                               
								DataRow row = dSet.Tables[0].NewRow();
								row["Script Name"] = ScriptsObject.GetScriptName(sID);
								row["GUID"] = sID;
								dSet.Tables[0].Rows.Add(row);
							}
						}
						// Bind To Datagrid...
						ScriptsListDatagrid.DataSource   = dSet;
						// Keying on GUID lets ScriptsListDatagrid_DeleteCommand read back the
						// clicked row's script ID through DataKeys.
						ScriptsListDatagrid.DataKeyField = "GUID";
						ScriptsListDatagrid.DataBind();
					}                        
				}            
			}
		}

		/// <summary>
		/// Rebuilds the IP rule grid from the session group's IP rules object, one row per
		/// non-empty rule GUID. Rule type 0 is shown as Allow and any other value as Deny. The
		/// enable flag is shown as the string True or False. For example, a rule with type 1 and
		/// enable false becomes the row (mask, "Deny", "False", guid). Every grid command ends by
		/// calling this, so the grid always reflects the rules object and the current
		/// EditItemIndex.
		/// </summary>
		private void UpdateIPRulesDatagrid()
		{
			if (Request.Params["GroupName"] != null)
			{
				string GroupObjectName = "groupobject:" + Request.Params["GroupName"];
				if (Session[GroupObjectName] != null)
				{
					CGroupClass GroupObject = (CGroupClass)Session[GroupObjectName];
					if (GroupObject != null)
					{
						CGroupIPRulesClass IPRulesObject = (CGroupIPRulesClass)GroupObject.GetIPRulesObject();
						if (IPRulesObject != null)
						{
							object[] IPRulesList = (object[])IPRulesObject.GetIPRulesList();							
							DataSet dSet = new DataSet("IPRules");
							dSet.Tables.Add();

							dSet.Tables[0].Columns.Add("Host IP Mask");
							dSet.Tables[0].Columns.Add("Restriction Type");
							dSet.Tables[0].Columns.Add("Enabled");
							dSet.Tables[0].Columns.Add("GUID");

							foreach (string IPRuleGUID in IPRulesList)
							{                              
								if (IPRuleGUID.Length > 0) 
								{                                   
									DataRow row = dSet.Tables[0].NewRow();
									row["Host IP Mask"] = IPRulesObject.GetHostIPMask(IPRuleGUID);
									row["Restriction Type"] = (IPRulesObject.GetRuleType(IPRuleGUID) == 0) ?  "Allow":"Deny";
									row["Enabled"] = (IPRulesObject.GetEnableStatus(IPRuleGUID))? "True":"False";
									row["GUID"] = IPRuleGUID;                                    
									dSet.Tables[0].Rows.Add(row);
								}
							}

							// These strings must equal the texts written into the rows above and
							// the values IPRulesDataGrid_UpdateCommand compares against, or an
							// edited row would not map back to a rule type or flag. Grid columns 1
							// and 2 must be DropDownColumn, or the casts below throw.
							ArrayList RestrictionChoices = new ArrayList();
							RestrictionChoices.Add("Allow"); RestrictionChoices.Add("Deny");
							ArrayList EnableChoices = new ArrayList();
							EnableChoices.Add("True"); EnableChoices.Add("False");
							((DropDownColumn)IPRulesDataGrid.Columns[1]).DataSource = RestrictionChoices;
							((DropDownColumn)IPRulesDataGrid.Columns[2]).DataSource = EnableChoices;

							// Bind To Datagrid...
							IPRulesDataGrid.DataSource   = dSet;
							// With GUID as the data key, the edit, update and delete handlers find
							// a rule from the clicked row index alone.
							IPRulesDataGrid.DataKeyField = "GUID";
							IPRulesDataGrid.DataBind();
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the group named in GroupName and fills every control from it. Page_Load runs it
		/// only on the first GET. It starts from a "no group" title with the tabs hidden, and only
		/// a successful Open reveals them, so a missing or unknown name leaves an empty page. The
		/// key is built from the opened group's Name, while later handlers rebuild it from the
		/// request parameter.
		/// </summary>
		private void RefreshData()
		{
			EditGroupSubTitleLabel.Text  = "No group selected to display or edit";
			GroupEditTabStrip.Visible					= 
				GroupEditMultiPage.Visible				= false;
			if (Request.Params["GroupName"] != null)
			{	
				CGroupClass group = new CGroupClass();
				if (group.Open("", Request.Params["GroupName"]))
				{	
					// Save Object...
					string objectName = "groupobject:" + group.Name;
					// Every handler on this page edits this one instance between requests, until
					// SaveButton_Click clears the entry or a later RefreshData replaces it.
					this.Session[objectName] = group;

					GroupEditTabStrip.Visible					= 
					GroupEditMultiPage.Visible					= true;
					// The label renders its text as markup, so the group name is HTML-encoded,
					// while the surrounding font tag stays markup.
					EditGroupSubTitleLabel.Text  = "Editing group: [<font color=\"blue\">" + Server.HtmlEncode(group.Name) + "</font>]";
					// Default is added first, so it is the first entry and the fallback selection
					// below. Because RefreshData runs only on the first GET, it is not added
					// twice.
					this.ListenAddressDropDownlist.Items.Add("Default");
					
					// Populate interfaces that we can bind to...
					CServerSettingsClass ServerSettings = new CServerSettingsClass();
					if (ServerSettings != null)
					{
						// Each interface string serves as both text and value. If the group's
						// CustomListenAddress matches none of these values, the selection falls
						// back to Default.
						object[] Interfaces = (object[])ServerSettings.GetAllInterfaces();
						foreach(string interfaceValue in Interfaces)
						{
							this.ListenAddressDropDownlist.Items.Add(new ListItem(interfaceValue, interfaceValue));
						}
					}

					// Try and choose custom listen address first...
					if (this.ListenAddressDropDownlist.Items.FindByValue(group.CustomListenAddress) == null)
						this.ListenAddressDropDownlist.Items.FindByText("Default").Selected = true;
					else
						this.ListenAddressDropDownlist.SelectedValue = group.CustomListenAddress; 

					GroupNameTextbox.Text = group.Name;
					VirtualFolderNameTextbox.Text = group.SharedFolderName;
					//
					MaxUsersTextbox.Text										= group.MaximumLogins.ToString();
					IdleTimeoutTextbox.Text										= group.IdleTimeout.ToString();
					DisableMsgTextbox.Text										= group.DisabledMessage;
					MaxLoginsPerIPTextbox.Text									= group.MaxSameIPLogin.ToString();
					PortTextbox.Text											= group.CustomListenPort.ToString();
					// The upload cap box shows MaxDownloadBandwidth and the download cap box shows
					// MaxUploadBandwidth. SaveButton_Click writes them back with the same pairing,
					// so the two places must change together for the values to round-trip.
					UploadCapTextbox.Text										= group.MaxDownloadBandwidth.ToString();
					DownloadCapTextbox.Text										= group.MaxUploadBandwidth.ToString();
					RetryLimitTextbox.Text										= group.ConnectionLoginAttempts.ToString();
					RetryIntervalTextbox.Text									= group.ConnectionRetryInterval.ToString();
					TempBanIntervalTextbox.Text									= group.BanInterval.ToString();
					VirtualFolderConfigCheckBox.Checked							= group.SeparateSharedFolder;
					AutoCreateGroupAccountFoldersCheckBox.Checked				= group.AutoCreateAccountFolders;
					MaxLoginsPerIPCheckbox.Checked								= group.EnableMaxSameLoginIPCheck;
					HideHiddenCheckbox.Checked									= group.HideHiddenFilesFolders;
					BlockFXPCheckbox.Checked									= group.BlockFXP;
					OwnerCreateCheckbox.Checked									= group.OwnerCreate;
					CustomListenCheckbox.Checked								= group.EnableCustomListen;
					LimitBandwidthCheckbox.Checked								= group.EnableBandwidthControl;
					// The checkbox shows the inverse of ShareBandwidth, and the save inverts it
					// back. For example, ShareBandwidth true leaves the box unchecked.
					ShareBandwidthCheckbox.Checked								= !group.ShareBandwidth;
					BanIPCheckbox.Checked										= group.HammerBan;
					GlobalPermBanCheckbox.Checked								= group.GlobalPermBan;
					AllowIdleCheckbox.Checked									= group.AllowIdling;
					IPRulesCheckbox.Checked										= group.UseIPRules;
					BlockUnlistedMasksCheckbox.Checked							= group.BlockUnlistedIPMasks;
					SiteAddUserCheckbox.Checked									= group.SiteAddUser;
					SiteDelUserCheckbox.Checked									= group.SiteDelUser;
					SiteChPassCheckbox.Checked									= group.SiteChangePassword;
					SiteDisableUserCheckbox.Checked								= group.SiteDisableUser;
					SiteEnableUserCheckbox.Checked								= group.SiteEnableUser;
					SiteUserInfoCheckbox.Checked								= group.SiteUserInfo;
					SiteCloseCheckbox.Checked									= group.SiteClose;
					SiteOpenCheckbox.Checked									= group.SiteOpen;
					SiteTimeCheckbox.Checked									= group.SiteTime;
					SiteWhoCheckbox.Checked										= group.SiteWho;
					SiteKickCheckbox.Checked									= group.SiteKick;
					// BanType and IdleType are selected by their number as a string; for example,
					// 2 selects the item whose value is "2". Setting SelectedValue to a value with
					// no matching item throws, so the list items must cover every stored number.
					HammerBanTypeDropdownlist.SelectedValue						= Convert.ToString(group.BanType);
					AntiIdleDropdownlist.SelectedValue							= Convert.ToString(group.IdleType);
					//
					if (group.ApplyMaxUsersToGroup)
						this.MaxUsersConfigDropDownList.SelectedValue = "Apply to Group";
					else
						this.MaxUsersConfigDropDownList.SelectedValue = "Apply to Accounts";
					//
					CRatioClass ratioObject = (CRatioClass)group.GetRatio();
					// If GetRatio or GetQuota returns null, the ratio or quota controls keep their
					// markup defaults. The same null checks guard the write-back in
					// SaveButton_Click.
					if (ratioObject != null)
					{
						EnableRatioCheckbox.Checked								= ratioObject.Enable;
						UploadRatioTextbox.Text									= ratioObject.UploadRatio.ToString();
						DownloadRatioTextbox.Text								= ratioObject.DownloadRatio.ToString();
						RatioCreditsTextbox.Text								= ratioObject.Credits.ToString();
						RatioUnitsDropdownlist.SelectedValue					= Convert.ToString(ratioObject.Type);
					}
					//
					CQuotaClass quotaObject = (CQuotaClass)group.GetQuota();
					if (quotaObject != null)
					{
						EnableQuotaCheckbox.Checked								= quotaObject.Enable;
						ShowQuotaUpdatesCheckbox.Checked						= quotaObject.ShowQuotaUpdates;
						MaxQuotaTextbox.Text									= quotaObject.MaximumQuota.ToString();
						QuotaTypeDropdownlist.SelectedValue						= Convert.ToString(quotaObject.Type);
					}
					//
					// Get Folders Setups...
					//
					FoldersTreeView.Nodes.Clear();
					// The top FTP ROOT node starts with NodeData that contains no colon. It splits
					// into one part, which every handler ignores. The node gets the usable
					// "name:virtualbuttons:0" only when a root folder exists, so virtual folders
					// can be added only to a group that has a root.
					TreeNode fNode		= new TreeNode();
					fNode.Text			= "FTP ROOT";
					fNode.NodeData		= "ShowVirtualButtons";
					fNode.DefaultStyle.Add("color", "red");
					CFolderClass rootFolder	= (CFolderClass)group.GetRootFolder();
					if (rootFolder != null)
					{
						// For a group "staff" with root FolderID 5, the nodes get "staff:root:5",
						// "staff:specialbuttons:5" and "staff:mergerootbuttons:5". A merge entry
						// "/data" gets "staff:mergeroot:5:/data". Handlers read only the first
						// three parts and take merge paths from node.Text.
						fNode.NodeData				= group.Name + ":virtualbuttons:0";
						TreeNode rootNode			= new TreeNode();
						rootNode.Text				= rootFolder.Alias;
						rootNode.NodeData			= group.Name + ":root:" + rootFolder.FolderID.ToString();

						// Show Special Folders...
						TreeNode specialRootNode	= new TreeNode();
						specialRootNode.Text		= "Special Folders";
						specialRootNode.NodeData	= group.Name + ":specialbuttons:" + rootFolder.FolderID.ToString();
						specialRootNode.DefaultStyle.Add("color", "red");

						// Get List Of Root Special Folders And Show...
						object[] SpecialFolders = (object[])group.GetSpecialFolders(rootFolder.FolderID);
						// Special folders are listed by the parent folder's ID and shown by their
						// PathName. A null lookup drops that entry from the tree.
						if (SpecialFolders.Length > 0)
						{
							foreach(int folderID in SpecialFolders)
							{
								CFolderClass spFolder		= (CFolderClass)group.GetSpecialFolder(folderID);
								if (spFolder != null)
								{
									TreeNode spNode		= new TreeNode();
									spNode.Text			= spFolder.PathName;
									spNode.NodeData		= group.Name + ":special:" + spFolder.FolderID.ToString();
									specialRootNode.Nodes.Add(spNode);
								}
							}
						}

						// Show Merged Folders...
						TreeNode mergeRootNode		= new TreeNode();
						mergeRootNode.Text			= "Merged Folders";
						mergeRootNode.NodeData		= group.Name + ":mergerootbuttons:" + rootFolder.FolderID.ToString();
						mergeRootNode.DefaultStyle.Add("color", "red");
						
						// Get List Of Root Merge Folders And Show...
						object[] MergeFolders = (object[])rootFolder.GetMergeFolders();
						if (MergeFolders.Length > 0)
						{
							foreach(string mFolder in MergeFolders)
							{
								TreeNode mNode		= new TreeNode();
								mNode.Text			= mFolder;
								mNode.NodeData		= group.Name + ":mergeroot:" + rootFolder.FolderID.ToString() + ":" + mFolder;
								mergeRootNode.Nodes.Add(mNode);
							}
						}

						// Populate Root Node...
						rootNode.Nodes.Add(specialRootNode);
						rootNode.Nodes.Add(mergeRootNode);
						fNode.Nodes.Add(rootNode);
					}

					// Show Virtual Folders...
					object[] VirtualFolders = rootFolder == null ? new object[0] : (object[])group.GetVirtualFolders(rootFolder.FolderID);
					if (VirtualFolders.Length > 0)
					{
						foreach(int folderID in VirtualFolders)
						{
							CFolderClass virtFolder	= (CFolderClass)group.GetVirtualFolder(folderID);
							if (virtFolder != null)
							{
								TreeNode vNode			= new TreeNode();
								vNode.Text				= virtFolder.Alias;
								// This node carries the virtual folder's own ID, which the
								// selection, update and delete handlers pass to GetVirtualFolder.
								vNode.NodeData			= group.Name + ":virtual:" + virtFolder.FolderID.ToString();

								// Show Special Folders...
								TreeNode specialVirtNode= new TreeNode();
								specialVirtNode.Text	= "Special Folders";
								specialVirtNode.NodeData= group.Name + ":specialbuttons:" + virtFolder.FolderID.ToString();
								specialVirtNode.DefaultStyle.Add("color", "red");

								// Get List Of Virtual Special Folders And Show...
								object[] SpecialVirtFolders = (object[])group.GetSpecialFolders(virtFolder.FolderID);
								if (SpecialVirtFolders.Length > 0)
								{
									foreach(int vFolderID in SpecialVirtFolders)
									{
										CFolderClass spvFolder	= (CFolderClass)group.GetSpecialFolder(vFolderID);
										if (spvFolder != null)
										{
											TreeNode spvNode	= new TreeNode();
											spvNode.Text		= spvFolder.PathName;
											spvNode.NodeData	= group.Name + ":special:" + spvFolder.FolderID.ToString();
											specialVirtNode.Nodes.Add(spvNode);
										}
									}
								}

								// Show Merged Folders...
								TreeNode mergeVirtNode	= new TreeNode();
								mergeVirtNode.Text		= "Merged Folders";
								// The ID here is the virtual folder's, so AddMergeFolderBtn_Click
								// can find the owning folder through GetVirtualFolder.
								mergeVirtNode.NodeData	= group.Name + ":mergevirtualbuttons:" + virtFolder.FolderID.ToString();
								mergeVirtNode.DefaultStyle.Add("color", "red");

								// Get List Of Virtual Merge Folders And Show...
								object[] MergeVirtFolders	= (object[])virtFolder.GetMergeFolders();
								if (MergeVirtFolders.Length > 0)
								{
									foreach(string mvFolder in MergeVirtFolders)
									{
										TreeNode mvNode		= new TreeNode();
										mvNode.Text			= mvFolder;
										mvNode.NodeData		= group.Name + ":mergevirtual:" + virtFolder.FolderID.ToString() + ":" + mvFolder;
										mergeVirtNode.Nodes.Add(mvNode);
									}
								}

								// Populate Virtual Folder Node...
								vNode.Nodes.Add(specialVirtNode);
								vNode.Nodes.Add(mergeVirtNode);
								fNode.Nodes.Add(vNode);
							}
						}
					}
				
					// Add Root Node to TreeView...
					FoldersTreeView.Nodes.Add(fNode);

					//
					// Get IP Rules...
					//
					UpdateIPRulesDatagrid();
					//
					// Get Group Scripts And Populate Scripts List...
					//
					UpdateScriptsDatagrid();
					//
					// Get Idle Scripts And Populate Scripts Dropdown...
					//
					CServerScriptsClass ServerScripts			= new CServerScriptsClass();
					if (ServerScripts != null)
					{
						object[] ScriptIDs						= (object[])ServerScripts.GetScriptsIDList();
						foreach(string ScriptID in ScriptIDs)
						{
							// Only Add Scripts That Have Idle Type...
							if (ServerScripts.GetStartType(ScriptID) == 1)
							{
								// The item text is the script name and the value is its ID, which
								// is what AddScriptButton_Click passes to AddScriptID.
								System.Web.UI.WebControls.ListItem tItem = new ListItem(ServerScripts.GetScriptName(ScriptID));
								tItem.Value						= ScriptID;
								this.ScriptsDropdownlist.Items.Add(tItem);
							}
						
						}
					}
				}                
				// Runs whenever GroupName is present, even when Open failed and the tabs stay
				// hidden.
				ControlsUpdate();
			}

		}

		/// <summary>
		/// Accepts the request only when the session flag Authenticated holds true and forms
		/// authentication reports a signed-in user. On failure it stores false in the flag, signs
		/// out the forms ticket and redirects to login.aspx. Response.Redirect with one argument
		/// ends the response by throwing ThreadAbortException, so callers normally never see false
		/// returned.
		/// </summary>
		private bool CheckAuthentication()
		{
			// The null test must come before the cast, because unboxing a null session value to
			// bool would throw; the || stops at the first true test.
			if (this.Session["Authenticated"] == null || (bool)this.Session["Authenticated"] == false || this.User.Identity.IsAuthenticated == false)
			{
				this.Session["Authenticated"] = false;
				FormsAuthentication.SignOut();
				Response.Redirect("login.aspx");
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Checks the login on every request, postbacks included, then binds the navigation menu
		/// from menu.xml. Only the first GET runs RefreshData. On postbacks the controls keep their
		/// own values and the handlers work on the session group. Calling RefreshData again would
		/// reopen the group, replace the session object and overwrite the user's unsaved edits.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (CheckAuthentication())
			{
				NavMenu.DataSource = Server.MapPath("menu.xml");
				NavMenu.DataBind();
			}
			else
			{
				return;
			}
			
			// Put user code to initialize the page here
			if (!Page.IsPostBack)
			{
				RefreshData();
			}
		}

		/// <summary>
		/// InitializeComponent runs before base.OnInit, so Page_Load is attached to Load and the
		/// button handlers to Click before those events fire.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SaveButton.Click			+= new EventHandler(SaveButton_Click);
			this.CancelButton.Click			+= new EventHandler(CancelButton_Click);
			this.AddNewIPRuleButton.Click	+= new EventHandler(AddNewIPRuleButton_Click);
			this.AddScriptButton.Click		+= new EventHandler(AddScriptButton_Click);
			this.Load += new EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Re-applies ControlsUpdate on whatever event it is bound to, so toggling a governing
		/// checkbox updates its dependent fields on that postback.
		/// </summary>
		public void OnAutoUpdateControls(object sender, EventArgs e)
		{
			ControlsUpdate();
		}

		/// <summary>
		/// Resets the folder panel, then decides what to show from the NodeData of the newly
		/// selected node. If it splits into fewer than three parts, as FTP ROOT without a root
		/// folder does, the panel stays blank. Root, virtual and special nodes copy the folder's
		/// path, alias and ten permission flags into the panel. Button nodes only reveal their
		/// placeholder, and merge entries show just the path. The third part is parsed as an
		/// integer for every type.
		/// </summary>
		public void OnFolderSelectionChange(object sender, Microsoft.Web.UI.WebControls.TreeViewSelectEventArgs e)
		{
			ResetFolderInfoControls();
			TreeNode node				= FoldersTreeView.GetNodeFromIndex(e.NewNode);
			if (node != null)
			{
				// For example, "staff:virtual:12" gives GroupName staff, FolderType virtual and
				// FolderID 12. A merge entry's fourth part is never read here.
				string[] NodeData = node.NodeData.Split(":".ToCharArray());
				if (NodeData.Length >= 3)
				{
					string GroupName		= NodeData[0];
					string FolderType		= NodeData[1];
					int FolderID			= Convert.ToInt32(NodeData[2]);

					string objectName		= "groupobject:" + GroupName;
					if (Session[objectName] != null)
					{
						CGroupClass group	= (CGroupClass)Session[objectName];
						// The root is fetched through GetRootFolder, so the parsed FolderID is not
						// used in this branch.
						if (FolderType == "root")
						{
							CFolderClass rFolder	= (CFolderClass)group.GetRootFolder();
							this.FolderPathTextbox.Text = rFolder.PathName;
							this.FolderAliasTextbox.Text = rFolder.Alias;
							this.ListFolderPermCheckbox.Checked = rFolder.ListFolderPermission;
							this.CreateSubFolderPermCheckbox.Checked = rFolder.CreateFolderPermission;
							this.DeleteSubFolderPermCheckbox.Checked = rFolder.DeleteFolderPermission;
							this.DenyFolderAccessPermCheckbox.Checked = rFolder.DenyFolderPermission;
							this.ReadFilesPermCheckbox.Checked = rFolder.ReadFilePermission;
							this.WriteFilesPermCheckbox.Checked = rFolder.WriteFilePermission;
							this.RenameFilesPermCheckbox.Checked = rFolder.RenameFilePermission;
							this.DeleteFilesPermCheckbox.Checked = rFolder.DeleteFilePermission;
							this.ResumeFileTransfersPermCheckbox.Checked = rFolder.AppendFilePermission;
							this.PassDownFlagsPermCheckbox.Checked = rFolder.PassDownFlags;
							EnableFolderInfoControls();
							// The root alias is shown but cannot be edited, and the root cannot be
							// deleted. This matches UpdateFolderBtn_Click, which never writes the
							// root alias, and DeleteFolderBtn_Click, which has no root branch.
							this.FolderAliasLabel.Enabled = this.FolderAliasTextbox.Enabled = false;
							this.DeleteFolderBtn.Visible = false;
						}
						if (FolderType == "virtual")
						{
							CFolderClass vFolder	= (CFolderClass)group.GetVirtualFolder(FolderID);
							if (vFolder != null)
							{
								this.FolderPathTextbox.Text = vFolder.PathName;
								this.FolderAliasTextbox.Text = vFolder.Alias;
								this.ListFolderPermCheckbox.Checked = vFolder.ListFolderPermission;
								this.CreateSubFolderPermCheckbox.Checked = vFolder.CreateFolderPermission;
								this.DeleteSubFolderPermCheckbox.Checked = vFolder.DeleteFolderPermission;
								this.DenyFolderAccessPermCheckbox.Checked = vFolder.DenyFolderPermission;
								this.ReadFilesPermCheckbox.Checked = vFolder.ReadFilePermission;
								this.WriteFilesPermCheckbox.Checked = vFolder.WriteFilePermission;
								this.RenameFilesPermCheckbox.Checked = vFolder.RenameFilePermission;
								this.DeleteFilesPermCheckbox.Checked = vFolder.DeleteFilePermission;
								this.ResumeFileTransfersPermCheckbox.Checked = vFolder.AppendFilePermission;
								this.PassDownFlagsPermCheckbox.Checked = vFolder.PassDownFlags;
								EnableFolderInfoControls();
							}
						}
						// Special folders are labelled by PathName in the tree, so their alias is
						// hidden entirely and only the path can change.
						if (FolderType == "special")
						{
							CFolderClass sFolder	= (CFolderClass)group.GetSpecialFolder(FolderID);
							if (sFolder != null)
							{
								this.FolderPathTextbox.Text = sFolder.PathName;
								this.FolderAliasTextbox.Text = sFolder.Alias;
								this.ListFolderPermCheckbox.Checked = sFolder.ListFolderPermission;
								this.CreateSubFolderPermCheckbox.Checked = sFolder.CreateFolderPermission;
								this.DeleteSubFolderPermCheckbox.Checked = sFolder.DeleteFolderPermission;
								this.DenyFolderAccessPermCheckbox.Checked = sFolder.DenyFolderPermission;
								this.ReadFilesPermCheckbox.Checked = sFolder.ReadFilePermission;
								this.WriteFilesPermCheckbox.Checked = sFolder.WriteFilePermission;
								this.RenameFilesPermCheckbox.Checked = sFolder.RenameFilePermission;
								this.DeleteFilesPermCheckbox.Checked = sFolder.DeleteFilePermission;
								this.ResumeFileTransfersPermCheckbox.Checked = sFolder.AppendFilePermission;
								this.PassDownFlagsPermCheckbox.Checked = sFolder.PassDownFlags;
								EnableFolderInfoControls();
								this.FolderAliasTextbox.Enabled = this.FolderAliasTextbox.Visible = false;
								this.FolderAliasLabel.Enabled = this.FolderAliasLabel.Visible = false;
							}
						}
						// Handle Virtual Buttons...
						if (FolderType == "virtualbuttons")
						{
							// Button nodes reveal only their add-button placeholder.
							// FolderPropertiesPH stays hidden from the reset.
							this.VirtualFolderButtonsPH.Visible = true;
						}
						// Handle Special Buttons...
						if (FolderType == "specialbuttons")
						{
							this.SpecialFolderButtonsPH.Visible = true;
						}
						// Handle Merge Buttons...
						if (FolderType == "mergerootbuttons" || FolderType == "mergevirtualbuttons")
						{
							this.MergeFolderButtonsPH.Visible = true;
						}
						// Handle Merge Folders...
						if (FolderType == "mergeroot" || FolderType == "mergevirtual")
						{
							// Merge entries have no folder object, so the path comes from
							// node.Text. After EnableFolderInfoControls, only the path box and the
							// Update and Delete buttons stay usable.
							this.FolderPathTextbox.Text	= node.Text;
							EnableFolderInfoControls();
							this.FolderPathTextbox.Enabled = this.FolderPathTextbox.Visible = true;
							this.FolderAliasTextbox.Enabled = this.FolderAliasTextbox.Visible = false;
							this.FolderPathLabel.Enabled = this.FolderPathLabel.Visible = true;
							this.FolderAliasLabel.Enabled = this.FolderAliasLabel.Visible = false;
							this.ListFolderPermCheckbox.Enabled = this.ListFolderPermCheckbox.Visible = false;
							this.CreateSubFolderPermCheckbox.Enabled = this.CreateSubFolderPermCheckbox.Visible = false;
							this.DeleteSubFolderPermCheckbox.Enabled = this.DeleteSubFolderPermCheckbox.Visible = false;
							this.DenyFolderAccessPermCheckbox.Enabled = this.DenyFolderAccessPermCheckbox.Visible = false;
							this.ReadFilesPermCheckbox.Enabled = this.ReadFilesPermCheckbox.Visible = false;
							this.WriteFilesPermCheckbox.Enabled = this.WriteFilesPermCheckbox.Visible = false;
							this.RenameFilesPermCheckbox.Enabled = this.RenameFilesPermCheckbox.Visible = false;
							this.DeleteFilesPermCheckbox.Enabled = this.DeleteFilesPermCheckbox.Visible = false;
							this.ResumeFileTransfersPermCheckbox.Enabled = this.ResumeFileTransfersPermCheckbox.Visible = false;
							this.PassDownFlagsPermCheckbox.Enabled = this.PassDownFlagsPermCheckbox.Visible = false;
							this.UpdateFolderBtn.Enabled = true;
							this.DeleteFolderBtn.Enabled = true;
							this.FolderPermissionsLabel.Visible = false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes the panel back into the folder named by the selected node, parsing NodeData the
		/// same way as OnFolderSelectionChange. An empty path or alias box leaves that value
		/// unchanged, while the permission flags are always overwritten from the checkboxes. Where
		/// the tree label comes from an edited value, the node text changes too. These edits are
		/// made on the session group object. SaveButton_Click is the only place on this page that
		/// calls group.Save().
		/// </summary>
		public void UpdateFolderBtn_Click(object sender, System.EventArgs e)
		{
			TreeNode node				= FoldersTreeView.GetNodeFromIndex(this.FoldersTreeView.SelectedNodeIndex);
			if (node != null)
			{
				string[] NodeData = node.NodeData.Split(":".ToCharArray());
				if (NodeData.Length >= 3)
				{
					string GroupName		= NodeData[0];
					string FolderType		= NodeData[1];
					int FolderID			= Convert.ToInt32(NodeData[2]);

					string objectName		= "groupobject:" + GroupName;
					if (Session[objectName] != null)
					{
						CGroupClass group	= (CGroupClass)Session[objectName];
						if (FolderType == "root")
						{
							CFolderClass rFolder	= (CFolderClass)group.GetRootFolder();
							// For the root only the path and the flags are written. The alias box
							// was disabled on selection and is ignored here.
							if (this.FolderPathTextbox.Text.Length > 0)
								rFolder.PathName					= this.FolderPathTextbox.Text;
							rFolder.ListFolderPermission			= this.ListFolderPermCheckbox.Checked;
							rFolder.CreateFolderPermission			= this.CreateSubFolderPermCheckbox.Checked;
							rFolder.DeleteFolderPermission			= this.DeleteSubFolderPermCheckbox.Checked;
							rFolder.DenyFolderPermission			= this.DenyFolderAccessPermCheckbox.Checked;
							rFolder.ReadFilePermission				= this.ReadFilesPermCheckbox.Checked;
							rFolder.WriteFilePermission				= this.WriteFilesPermCheckbox.Checked;
							rFolder.RenameFilePermission			= this.RenameFilesPermCheckbox.Checked;
							rFolder.DeleteFilePermission			= this.DeleteFilesPermCheckbox.Checked;
							rFolder.AppendFilePermission			= this.ResumeFileTransfersPermCheckbox.Checked;
							rFolder.PassDownFlags					= this.PassDownFlagsPermCheckbox.Checked;
							return;
						}
						if (FolderType == "virtual")
						{
							CFolderClass vFolder	= (CFolderClass)group.GetVirtualFolder(FolderID);
							if (vFolder != null)
							{
								if (this.FolderPathTextbox.Text.Length > 0)
									vFolder.PathName						= this.FolderPathTextbox.Text;
								// The chained assignment keeps the tree label equal to the stored
								// alias. An empty alias box leaves both as they were.
								if (this.FolderAliasTextbox.Text.Length > 0)
									node.Text  = vFolder.Alias				= this.FolderAliasTextbox.Text;

								vFolder.ListFolderPermission				= this.ListFolderPermCheckbox.Checked;
								vFolder.CreateFolderPermission				= this.CreateSubFolderPermCheckbox.Checked;
								vFolder.DeleteFolderPermission				= this.DeleteSubFolderPermCheckbox.Checked;
								vFolder.DenyFolderPermission				= this.DenyFolderAccessPermCheckbox.Checked;
								vFolder.ReadFilePermission					= this.ReadFilesPermCheckbox.Checked;
								vFolder.WriteFilePermission					= this.WriteFilesPermCheckbox.Checked;
								vFolder.RenameFilePermission				= this.RenameFilesPermCheckbox.Checked;
								vFolder.DeleteFilePermission				= this.DeleteFilesPermCheckbox.Checked;
								vFolder.AppendFilePermission				= this.ResumeFileTransfersPermCheckbox.Checked;
								vFolder.PassDownFlags						= this.PassDownFlagsPermCheckbox.Checked;
								return;
							}
						}
						if (FolderType == "special")
						{
							CFolderClass sFolder		= (CFolderClass)group.GetSpecialFolder(FolderID);
							if (sFolder != null)
							{
								if (this.FolderPathTextbox.Text.Length > 0)
									node.Text  = sFolder.PathName			= this.FolderPathTextbox.Text;

								sFolder.ListFolderPermission				= this.ListFolderPermCheckbox.Checked;
								sFolder.CreateFolderPermission				= this.CreateSubFolderPermCheckbox.Checked;
								sFolder.DeleteFolderPermission				= this.DeleteSubFolderPermCheckbox.Checked;
								sFolder.DenyFolderPermission				= this.DenyFolderAccessPermCheckbox.Checked;
								sFolder.ReadFilePermission					= this.ReadFilesPermCheckbox.Checked;
								sFolder.WriteFilePermission					= this.WriteFilesPermCheckbox.Checked;
								sFolder.RenameFilePermission				= this.RenameFilesPermCheckbox.Checked;
								sFolder.DeleteFilePermission				= this.DeleteFilesPermCheckbox.Checked;
								sFolder.AppendFilePermission				= this.ResumeFileTransfersPermCheckbox.Checked;
								sFolder.PassDownFlags						= this.PassDownFlagsPermCheckbox.Checked;
								return;
							}						
						}
						// Handle Merge Folders...
						if (FolderType == "mergeroot")
						{
							CFolderClass RootFolderObject		= (CFolderClass)group.GetRootFolder();
							if (RootFolderObject != null)
							{								
								// The old entry is found by its path in node.Text and deleted
								// before the new path is added. If the add fails, the old entry is
								// added back and the node keeps it. If the delete fails, nothing
								// changes. An empty path box changes nothing.
								if (this.FolderPathTextbox.Text.Length > 0)
									if (RootFolderObject.DeleteMergeFolder(node.Text))
									{
										if (RootFolderObject.AddMergeFolder(this.FolderPathTextbox.Text))
										{
											node.Text  = FolderPathTextbox.Text;
											// NodeData is rebuilt with the new path so that its
											// fourth part stays in step with node.Text.
											node.NodeData = group.Name + ":mergeroot:" + RootFolderObject.FolderID.ToString() + ":" + FolderPathTextbox.Text;
										}
										else
											RootFolderObject.AddMergeFolder(node.Text);
									}
							}
						}
						// Handle Virtual Merge Folders...
						if (FolderType == "mergevirtual")
						{
							// FolderID names the virtual folder that owns the merge list. The same
							// delete-then-add sequence as for the root applies, with node.Text as
							// the old path.
							CFolderClass VirtualFolderObject		= (CFolderClass)group.GetVirtualFolder(FolderID);
							if (VirtualFolderObject != null)
							{								
								if (this.FolderPathTextbox.Text.Length > 0)
									if (VirtualFolderObject.DeleteMergeFolder(node.Text))
									{
										if (VirtualFolderObject.AddMergeFolder(this.FolderPathTextbox.Text))
										{
											node.Text  = FolderPathTextbox.Text;
											node.NodeData = group.Name + ":mergevirtual:" + VirtualFolderObject.FolderID.ToString() + ":" + FolderPathTextbox.Text;
										}
										else
											VirtualFolderObject.AddMergeFolder(node.Text);
									}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes whatever the selected node stands for and removes the node only when the backend
		/// call returns true, so a failed delete leaves the tree unchanged. Virtual and special
		/// folders are deleted by ID through the group. Merge entries are deleted by path, from
		/// node.Text, on their owning folder. Root and button nodes match no branch, and nothing
		/// happens. Removing a virtual folder node also removes its Special and Merged child nodes
		/// from the tree.
		/// </summary>
		public void DeleteFolderBtn_Click(object sender, System.EventArgs e)
		{
			TreeNode node				= FoldersTreeView.GetNodeFromIndex(FoldersTreeView.SelectedNodeIndex);
			if (node != null)
			{
				string[] NodeData = node.NodeData.Split(":".ToCharArray());
				if (NodeData.Length >= 3)
				{
					string GroupName		= NodeData[0];
					string FolderType		= NodeData[1];
					int FolderID			= Convert.ToInt32(NodeData[2]);

					string objectName		= "groupobject:" + GroupName;
					if (Session[objectName] != null)
					{
						CGroupClass group	= (CGroupClass)Session[objectName];
						if (FolderType == "virtual")
						{
							// The lookup only confirms that the ID belongs to a virtual folder.
							// The delete itself goes through group.DeleteFolder, the same call
							// used for special folders.
							CFolderClass vFolder	= (CFolderClass)group.GetVirtualFolder(FolderID);
							if (vFolder != null)
							{
								if (group.DeleteFolder(FolderID))
									node.Remove();
							}
						}
						if (FolderType == "special")
						{
							CFolderClass sFolder	= (CFolderClass)group.GetSpecialFolder(FolderID);
							if (sFolder != null)
							{
								if (group.DeleteFolder(FolderID))
									node.Remove();
							}						
						}
						// Handle Merge Folders...
						if (FolderType == "mergeroot")
						{
							CFolderClass rFolder	= (CFolderClass)group.GetRootFolder();
							if (rFolder != null)
							{
								if (rFolder.DeleteMergeFolder(node.Text))
									node.Remove();
							}
						}
						// Handle Virtual Merge Folders...
						if (FolderType == "mergevirtual")
						{
							CFolderClass vFolder	= (CFolderClass)group.GetVirtualFolder(FolderID);
							if (vFolder != null)
							{
								if (vFolder.DeleteMergeFolder(node.Text))
									node.Remove();
							}
						}
					}
				}
			}
			return;
		}
		/// <summary>
		/// Acts only when the selected node is the virtualbuttons node, which is FTP ROOT once a
		/// root exists. It creates a virtual folder with alias "New Folder" and the path from the
		/// defaultFolder app setting. It then appends a node built like those in RefreshData under
		/// the selected node, beside the existing virtual folders.
		/// </summary>
		public void AddVirtualFolderBtn_Click(object sender, System.EventArgs e)
		{
			TreeNode node				= FoldersTreeView.GetNodeFromIndex(this.FoldersTreeView.SelectedNodeIndex);
			if (node != null)
			{
				string[] NodeData = node.NodeData.Split(":".ToCharArray());
				if (NodeData.Length >= 3)
				{
					string GroupName		= NodeData[0];
					string FolderType		= NodeData[1];
					int FolderID			= Convert.ToInt32(NodeData[2]);

					string objectName		= "groupobject:" + GroupName;
					if (Session[objectName] != null)
					{
						CGroupClass group	= (CGroupClass)Session[objectName];
						if (FolderType == "virtualbuttons")
						{
							// If CreateVirtualFolder returns null, the tree stays as it was and no
							// message is shown.
							CFolderClass vFolder	= (CFolderClass)group.CreateVirtualFolder("New Folder", ConfigurationSettings.AppSettings["defaultFolder"]);
							if (vFolder != null)
							{
								TreeNode vNode			= new TreeNode();
								vNode.Text				= vFolder.Alias;
								vNode.NodeData			= group.Name + ":virtual:" + vFolder.FolderID.ToString();

								// Show Special Folders...
								TreeNode specialVirtNode= new TreeNode();
								specialVirtNode.Text	= "Special Folders";
								specialVirtNode.NodeData= group.Name + ":specialbuttons:" + vFolder.FolderID.ToString();
								specialVirtNode.DefaultStyle.Add("color", "red");

								// Show Merged Folders...
								TreeNode mergeVirtNode	= new TreeNode();
								mergeVirtNode.Text		= "Merged Folders";
								mergeVirtNode.NodeData	= group.Name + ":mergevirtualbuttons:" + vFolder.FolderID.ToString();
								mergeVirtNode.DefaultStyle.Add("color", "red");

								// Populate Virtual Folder Node...
								vNode.Nodes.Add(specialVirtNode);
								vNode.Nodes.Add(mergeVirtNode);
								node.Nodes.Add(vNode);
							}
						}
					}
				}
			}

		}
		/// <summary>
		/// On a specialbuttons node the third part is the parent folder's ID, root or virtual, so
		/// the new special folder is created there. For example, selecting "staff:specialbuttons:7"
		/// creates it under folder 7 with the defaultFolder app setting as its path. The new node
		/// is labelled with the folder's PathName, matching how RefreshData and
		/// UpdateFolderBtn_Click label special folders.
		/// </summary>
		public void AddSpecialFolderBtn_Click(object sender, System.EventArgs e)
		{
			TreeNode node				= FoldersTreeView.GetNodeFromIndex(this.FoldersTreeView.SelectedNodeIndex);
			if (node != null)
			{
				string[] NodeData = node.NodeData.Split(":".ToCharArray());
				if (NodeData.Length >= 3)
				{
					string GroupName		= NodeData[0];
					string FolderType		= NodeData[1];
					int FolderID			= Convert.ToInt32(NodeData[2]);

					string objectName		= "groupobject:" + GroupName;
					if (Session[objectName] != null)
					{
						CGroupClass group	= (CGroupClass)Session[objectName];
						if (FolderType == "specialbuttons")
						{
							CFolderClass sFolder	= (CFolderClass)group.CreateSpecialFolder(FolderID, ConfigurationSettings.AppSettings["defaultFolder"]);
							if (sFolder != null)
							{
								TreeNode sNode			= new TreeNode();
								sNode.Text				= sFolder.PathName;
								sNode.NodeData			= group.Name + ":special:" + sFolder.FolderID.ToString();
								node.Nodes.Add(sNode);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the defaultFolder app setting as a merge path, either to the root folder
		/// (mergerootbuttons) or to the virtual folder whose ID the node carries
		/// (mergevirtualbuttons). A node is added only after AddMergeFolder returns true; on false
		/// the method returns with the tree unchanged. New nodes get the same four-part NodeData as
		/// in RefreshData; with a defaultFolder of /srv under root 5, that is
		/// "staff:mergeroot:5:/srv".
		/// </summary>
		public void AddMergeFolderBtn_Click(object sender, System.EventArgs e)
		{
			TreeNode node				= FoldersTreeView.GetNodeFromIndex(this.FoldersTreeView.SelectedNodeIndex);
			if (node != null)
			{
				string[] NodeData = node.NodeData.Split(":".ToCharArray());
				if (NodeData.Length >= 3)
				{
					string GroupName		= NodeData[0];
					string FolderType		= NodeData[1];
					int FolderID			= Convert.ToInt32(NodeData[2]);

					string objectName		= "groupobject:" + GroupName;
					if (Session[objectName] != null)
					{
						CGroupClass group	= (CGroupClass)Session[objectName];
						// The root branch fetches the folder through GetRootFolder, so the ID in
						// the button node's NodeData is not consulted.
						if (FolderType == "mergerootbuttons")
						{
							CFolderClass rFolder	= (CFolderClass)group.GetRootFolder();
							if (rFolder != null)
							{
								string defaultFolder				= ConfigurationSettings.AppSettings["defaultFolder"];
								if (!rFolder.AddMergeFolder(defaultFolder))
									return;
								TreeNode mNode						= new TreeNode();
								mNode.Text							= defaultFolder;
								mNode.NodeData						= group.Name + ":mergeroot:" + rFolder.FolderID.ToString() + ":" + defaultFolder;
								node.Nodes.Add(mNode);
							}
						}

						// Handle Virtual Merge Folders...
						if (FolderType == "mergevirtualbuttons")
						{
							CFolderClass vFolder	= (CFolderClass)group.GetVirtualFolder(FolderID);
							if (vFolder != null)
							{
								string defaultFolder				= ConfigurationSettings.AppSettings["defaultFolder"];
								if (!vFolder.AddMergeFolder(defaultFolder))
									return;
								TreeNode mNode						= new TreeNode();
								mNode.Text							= defaultFolder;
								mNode.NodeData						= group.Name + ":mergevirtual:" + vFolder.FolderID.ToString() + ":" + defaultFolder;
								node.Nodes.Add(mNode);
							}

						}
					}
				}
			}
		}


		/// <summary>
		/// Validates the numeric boxes, copies every field into the session group and its ratio and
		/// quota objects, then calls group.Save(). After saving, it removes the session entry, asks
		/// the server object to clear its user database cache, waits 2000 ms and redirects to
		/// groups.aspx. If GroupName is missing or no group is in the session, the title reports
		/// that nothing was saved and the tabs are hidden.
		/// </summary>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			// Used only after a successful save, to clear the server's user database cache.
			CServerClass ServerObject									= new CServerClass();
			if (Request.Params["GroupName"] != null)
			{
				string objectName										= "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CGroupClass group									= (CGroupClass)Session[objectName];
					if (group != null)
					{
						// Nothing is copied unless every number field holds a whole number.
						if (!Utility.HoldNumbers(MaxUsersTextbox, IdleTimeoutTextbox, MaxLoginsPerIPTextbox, PortTextbox, UploadCapTextbox,
							DownloadCapTextbox, RetryLimitTextbox, RetryIntervalTextbox, TempBanIntervalTextbox, UploadRatioTextbox,
							DownloadRatioTextbox, RatioCreditsTextbox, MaxQuotaTextbox))
						{
							// The return happens before any assignment, so the session group keeps
							// its previous values and the form keeps the user's input for
							// correction.
							EditGroupSubTitleLabel.Text						= "Not saved: the number fields need whole numbers";
							return;
						}
						// Name is overwritten from the text box like every other field.
						group.Name											= this.GroupNameTextbox.Text;
						group.SharedFolderName								= this.VirtualFolderNameTextbox.Text;
						// Each Convert.ToInt32 on a text box relies on that box being in the
						// HoldNumbers list above. A box added here without also being added there
						// could throw on bad input.
						group.MaximumLogins									= Convert.ToInt32(this.MaxUsersTextbox.Text);
						group.IdleTimeout									= Convert.ToInt32(this.IdleTimeoutTextbox.Text);
						group.DisabledMessage								= this.DisableMsgTextbox.Text;
						group.MaxSameIPLogin								= Convert.ToInt32(this.MaxLoginsPerIPTextbox.Text);
						group.CustomListenAddress							= this.ListenAddressDropDownlist.SelectedValue;
						group.CustomListenPort								= Convert.ToInt32(this.PortTextbox.Text);
						// The crossed cap mapping mirrors RefreshData.
						group.MaxDownloadBandwidth							= Convert.ToInt32(this.UploadCapTextbox.Text);
						group.MaxUploadBandwidth							= Convert.ToInt32(this.DownloadCapTextbox.Text);
						group.ConnectionLoginAttempts						= Convert.ToInt32(this.RetryLimitTextbox.Text);
						group.ConnectionRetryInterval						= Convert.ToInt32(this.RetryIntervalTextbox.Text);
						group.BanInterval									= Convert.ToInt32(this.TempBanIntervalTextbox.Text);
						group.SeparateSharedFolder							= this.VirtualFolderConfigCheckBox.Checked;
						group.AutoCreateAccountFolders						= this.AutoCreateGroupAccountFoldersCheckBox.Checked;
						group.EnableMaxSameLoginIPCheck						= this.MaxLoginsPerIPCheckbox.Checked;
						group.HideHiddenFilesFolders						= this.HideHiddenCheckbox.Checked;
						group.BlockFXP										= this.BlockFXPCheckbox.Checked;
						group.OwnerCreate									= this.OwnerCreateCheckbox.Checked;
						group.EnableCustomListen							= this.CustomListenCheckbox.Checked;
						group.EnableBandwidthControl						= this.LimitBandwidthCheckbox.Checked;
						// Inverted back, matching the load: a checked box stores ShareBandwidth
						// false.
						group.ShareBandwidth								= !this.ShareBandwidthCheckbox.Checked;
						group.HammerBan										= this.BanIPCheckbox.Checked;
						group.GlobalPermBan									= this.GlobalPermBanCheckbox.Checked;
						group.AllowIdling									= this.AllowIdleCheckbox.Checked;
						group.UseIPRules									= this.IPRulesCheckbox.Checked;
						group.BlockUnlistedIPMasks							= this.BlockUnlistedMasksCheckbox.Checked;
						group.SiteAddUser									= this.SiteAddUserCheckbox.Checked;
						group.SiteDelUser									= this.SiteDelUserCheckbox.Checked;
						group.SiteChangePassword							= this.SiteChPassCheckbox.Checked;
						group.SiteDisableUser								= this.SiteDisableUserCheckbox.Checked;
						group.SiteEnableUser								= this.SiteEnableUserCheckbox.Checked;
						group.SiteUserInfo									= this.SiteUserInfoCheckbox.Checked;
						group.SiteClose										= this.SiteCloseCheckbox.Checked;
						group.SiteOpen										= this.SiteOpenCheckbox.Checked;
						group.SiteTime										= this.SiteTimeCheckbox.Checked;
						group.SiteWho										= this.SiteWhoCheckbox.Checked;
						group.SiteKick										= this.SiteKickCheckbox.Checked;
						// Drop-down values are parsed as integers, so every item value in these
						// lists must be a number.
						group.BanType										= Convert.ToInt32(this.HammerBanTypeDropdownlist.SelectedValue);
						group.IdleType										= Convert.ToInt32(this.AntiIdleDropdownlist.SelectedValue);
						// The comparison ignores case. Any value other than "Apply to Group"
						// stores false.
						if (String.Compare(this.MaxUsersConfigDropDownList.SelectedValue, "Apply to Group", true) == 0)
							group.ApplyMaxUsersToGroup = true;
						else
							group.ApplyMaxUsersToGroup = false;
						//
						CRatioClass ratioObject								= (CRatioClass)group.GetRatio();
						if (ratioObject != null)
						{
							ratioObject.Enable								= EnableRatioCheckbox.Checked;
							// The ratio and quota numbers are in the validated list too, so these
							// conversions see whole numbers.
							ratioObject.UploadRatio							= Convert.ToInt32(UploadRatioTextbox.Text);
							ratioObject.DownloadRatio						= Convert.ToInt32(DownloadRatioTextbox.Text);
							ratioObject.Credits								= Convert.ToInt32(RatioCreditsTextbox.Text);
							ratioObject.Type								= Convert.ToInt32(RatioUnitsDropdownlist.SelectedValue);
						}
						//
						CQuotaClass quotaObject = (CQuotaClass)group.GetQuota();
						if (quotaObject != null)
						{
							quotaObject.Enable								= EnableQuotaCheckbox.Checked;
							quotaObject.ShowQuotaUpdates					= ShowQuotaUpdatesCheckbox.Checked;
							quotaObject.MaximumQuota						= Convert.ToInt32(MaxQuotaTextbox.Text);
							quotaObject.Type								= Convert.ToInt32(QuotaTypeDropdownlist.SelectedValue);
						}
						// Save runs before the session entry is cleared. After this point any
						// further handler for this group finds nothing in the session until
						// RefreshData loads it again.
						group.Save();
						group										= null;
						this.Session[objectName]					= null;
						// Clear Server Cache...
						ServerObject.ClearUserDBCache();
						// Blocks the request thread for two seconds between clearing the cache and
						// redirecting.
						Thread.Sleep(2000);
						// Response.Redirect with one argument ends the response, so the following
						// return is not normally reached.
						Response.Redirect("./groups.aspx");	
						return;
					}
					EditGroupSubTitleLabel.Text							= "No user accounts to save";
					GroupEditTabStrip.Visible							=
					GroupEditMultiPage.Visible							= false;
					return;
				}
				EditGroupSubTitleLabel.Text								= "No user accounts to save";
				GroupEditTabStrip.Visible								=
				GroupEditMultiPage.Visible								= false;
				return;
			}
			EditGroupSubTitleLabel.Text								= "No user accounts to save";
			GroupEditTabStrip.Visible								=
			GroupEditMultiPage.Visible								= false;
		}

		/// <summary>
		/// Leaves without saving. The session group, with any unsaved edits, stays under its key
		/// until the next RefreshData replaces it.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("./groups.aspx");
		}

		/// <summary>
		/// Commits the row being edited. The rule GUID comes from DataKeys at the row's index, and
		/// the editors are the first control in cells 0 to 2: a TextBox, then two DropDownLists.
		/// The host mask is always written. Type and enable flag are set only when the selection
		/// matches an expected string, ignoring case, so any other value leaves that setting as it
		/// was. Edit mode then ends and the grid is rebuilt.
		/// </summary>
		public void IPRulesDataGrid_UpdateCommand(object source, DataGridCommandEventArgs e)
		{
			if (Request.Params["GroupName"] != null)
			{
				string objectName											= "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CGroupClass group										= (CGroupClass)Session[objectName];
					if (group != null)
					{
						CGroupIPRulesClass IPRulesObject								= (CGroupIPRulesClass)group.GetIPRulesObject();
						if (IPRulesObject != null)
						{
							// Get GUID of rule...
							string GUID											= this.IPRulesDataGrid.DataKeys[e.Item.ItemIndex].ToString();

							// Get Controls...
							TextBox HostMaskTextbox								= (TextBox)e.Item.Cells[0].Controls[0];
							DropDownList RestrictionDropdown					= (DropDownList)e.Item.Cells[1].Controls[0];
							DropDownList EnableDropdown							= (DropDownList)e.Item.Cells[2].Controls[0];
							// Save Changes
							IPRulesObject.SetHostIPMask(GUID, HostMaskTextbox.Text);
							// For example, "Deny" sets type 1, which UpdateIPRulesDatagrid shows
							// back as Deny, and "Allow" sets 0.
							if (String.Compare(RestrictionDropdown.SelectedValue, "deny", true) == 0)
								IPRulesObject.SetRuleType(GUID, 1);
							if (String.Compare(RestrictionDropdown.SelectedValue, "allow", true) == 0)
								IPRulesObject.SetRuleType(GUID, 0);
							if (String.Compare(EnableDropdown.SelectedValue, "true", true) == 0)
								IPRulesObject.SetEnableStatus(GUID, true);
							if (String.Compare(EnableDropdown.SelectedValue, "false", true) == 0)
								IPRulesObject.SetEnableStatus(GUID, false);

							//
							IPRulesDataGrid.EditItemIndex					= -1; 
							// With EditItemIndex at -1, the rebuilt grid renders every row
							// read-only again.
							UpdateIPRulesDatagrid();
						}
					}
				}
			}
		}
		/// <summary>
		/// Marks the clicked row for editing. The grid must be rebound for the TextBox and
		/// DropDownColumn editors to appear in that row, hence the rebuild right after.
		/// </summary>
		public void IPRulesDataGrid_EditCommand(object source, DataGridCommandEventArgs e)
		{
			IPRulesDataGrid.EditItemIndex = e.Item.ItemIndex; 
			UpdateIPRulesDatagrid();
		}
		/// <summary>
		/// Removes the rule whose GUID is keyed at the clicked row, then rebuilds the grid.
		/// DataKeys comes from the last binding, so the index refers to the rows as the user last
		/// saw them.
		/// </summary>
		public void IPRulesDataGrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			if (Request.Params["GroupName"] != null)
			{
				string objectName											= "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CGroupClass group										= (CGroupClass)Session[objectName];
					if (group != null)
					{
						CGroupIPRulesClass IPRulesObject					= (CGroupIPRulesClass)group.GetIPRulesObject();
						if (IPRulesObject != null)
						{
							IPRulesObject.RemoveIPRule(IPRulesDataGrid.DataKeys[e.Item.ItemIndex].ToString());
							UpdateIPRulesDatagrid();
						}
					}
				}
			}
		}
		/// <summary>
		/// Leaves edit mode without writing anything, and the rebind drops the typed values.
		/// </summary>
		public void IPRulesDataGrid_CancelCommand(object source, DataGridCommandEventArgs e)
		{
			IPRulesDataGrid.EditItemIndex = -1; 
			UpdateIPRulesDatagrid();
		}

		/// <summary>
		/// Adds a placeholder rule with that mask text, type 0 (shown as Allow) and the enable flag
		/// false. It appears as a False row for the user to edit and enable.
		/// </summary>
		private void AddNewIPRuleButton_Click(object sender, EventArgs e)
		{
			if (Request.Params["GroupName"] != null)
			{
				string objectName											= "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CGroupClass group										= (CGroupClass)Session[objectName];
					if (group != null)
					{
						CGroupIPRulesClass IPRulesObject					= (CGroupIPRulesClass)group.GetIPRulesObject();
						if (IPRulesObject != null)
						{
							IPRulesObject.AddIPRule("new.domain.entry.edit.me", 0, false);
							UpdateIPRulesDatagrid();
						}
					}
				}
			}
		}
		/// <summary>
		/// Removes the script ID keyed at the clicked row from the session group, then rebuilds the
		/// grid from the group's remaining list.
		/// </summary>
		public void ScriptsListDatagrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			if (Request.Params["GroupName"] != null)
			{
				string objectName											= "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CGroupClass group										= (CGroupClass)Session[objectName];
					if (group != null)
					{
						group.RemoveScriptID(ScriptsListDatagrid.DataKeys[e.Item.ItemIndex].ToString());
						UpdateScriptsDatagrid();
					}
				}
			}
		}
		/// <summary>
		/// Adds the ID selected in ScriptsDropdownlist, which RefreshData filled only with scripts
		/// of start type 1, to the session group. It then rebuilds the grid, so the new row shows
		/// with its server script name.
		/// </summary>
		private void AddScriptButton_Click(object sender, EventArgs e)
		{
			if (Request.Params["GroupName"] != null)
			{
				string objectName											= "groupobject:" + Request.Params["GroupName"];
				if (Session[objectName] != null)
				{
					CGroupClass group										= (CGroupClass)Session[objectName];
					if (group != null)
					{
						group.AddScriptID(this.ScriptsDropdownlist.SelectedValue);
						UpdateScriptsDatagrid();
					}
				}
			}
		}

	}
}
