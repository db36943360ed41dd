/*
 * Serves a web page where a signed-in user reads and edits a server's settings, certificate
 * choices, interface list, domain restrictions, IP exclusions and scripts. On the first request
 * Page_Load checks authentication, binds the menu and calls RefreshData. RefreshData opens a
 * settings object and a scripts object, keeps both in Session, copies their values into the form
 * controls and binds the three grids. The grid handlers and the two Add buttons change those
 * session objects in place and rebind. Nothing is stored until SaveButton_Click copies the form
 * back, saves both objects and asks a new server object to reload. ControlsUpdate keeps each
 * field's Enabled state in step with the checkbox or dropdown that governs it.
 */
namespace PelbeLix
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
	using Microsoft.Web.UI.WebControls;
	using System.Web.Security;
	using skmMenu;
	using BMFTPRealTimeStats;
  
	/// <summary>
	///    serverconfig Control Server Configuration Control
	/// </summary>
	public class serverconfig: System.Web.UI.Page 
	{
		protected System.Web.UI.WebControls.Label Label1;
		/// <summary>
		/// Bound to menu.xml only on the first request, so on later postbacks it keeps its items
		/// through view state.
		/// </summary>
		protected skmMenu.Menu NavMenu;
		protected LinkButton SaveButton;
		/// <summary>
		/// SaveButton_Click writes its message here when a number field fails the whole-number
		/// check.
		/// </summary>
		protected Label ServerConfigSubTitleLabel;
		/// <summary>
		/// Enabled or disabled together with IssuerCertDropdownlist by ControlsUpdate.
		/// </summary>
		protected Label IssuerCertLabel;
		protected DropDownList ServerCertDropDownList;
		protected DropDownList IssuerCertDropdownlist;
		protected DropDownList SSLSecurityDropdownlist;
		protected DropDownList SSLAuthenticationDropdownlist;
		protected DropDownList SSLVerificationDropdownlist;
		protected DropDownList PasswordFormatDropdownlist;
		protected DropDownList ScriptsDropDownlist;
		protected DropDownList DataConnectionTypeDropDownlist;
		/// <summary>
		/// RefreshData fills this list with one item per interface name, using the name as both
		/// text and value. SaveButton_Click enables or disables each name according to whether its
		/// item is selected.
		/// </summary>
		protected CheckBoxList InterfacesCheckboxList;
		protected CheckBox DefaultListenPortCheckbox;
		protected CheckBox ServerLoginLimitCheckbox;
		protected CheckBox AutoOnlineCheckbox;
		protected CheckBox ReportRealTimeStatisticsCheckbox;
		protected CheckBox CaseSensitiveNamesCheckbox;
		protected CheckBox CaseSensitivePasswordsCheckbox;
		protected CheckBox CacheUserDatabaseCheckbox;
		protected CheckBox LogClientActivityCheckbox;
		protected CheckBox LocalFileTimeCheckbox;
		protected CheckBox ShowFileOwnershipCheckbox;
		protected CheckBox DeleteToRecyclebinCheckbox;
		protected CheckBox RememberSiteStateCheckbox;
		protected CheckBox BanIPCheckbox;
		protected CheckBox DetectIPAddressChangesCheckbox;
		protected CheckBox AutoCorrectPrivateIPsCheckbox;
		protected CheckBox BindDataIPtoControlIPCheckbox;
		protected CheckBox UseUploadCapCheckbox;
		protected CheckBox UseDownloadCapCheckbox;
		protected CheckBox BindRFCDefaultPortCheckbox;
		protected CheckBox RestrictedAccessCheckbox;
		protected CheckBox BlockUnlistedDomainsCheckbox;
		protected CheckBox HostIPExclusionsCheckbox;
		protected CheckBox ScriptingSubsystemCheckbox;
		protected CheckBox PassiveHostIPCheckbox;
		protected CheckBox DataPortRangeCheckbox;
		protected CheckBox UseDefaultInterfaceCheckbox;
		protected CheckBox BanLoginFailuresCheckbox;
		protected CheckBox ValidateHomeFolderCheckbox;
		protected TextBox ServerNameTextbox;
		protected TextBox DefaultFolderTextbox;
		protected TextBox DefaultListenPortTextbox;
		protected TextBox ServerLoginLimitTextbox;
		protected TextBox BanRetryLimitTextbox;
		protected TextBox BanRetryIntervalTextbox;
		protected TextBox ServerBanIntervalTextbox;
		protected TextBox BanLoginFailuresCountTextbox;
		protected TextBox ScriptExecutionTimeoutTextbox;
		protected TextBox DataConnectionEstablishmentTimeoutTextbox;
		protected TextBox DataTransferInactivityTimeoutTextbox;
		protected TextBox StatusUpdateResolutionTextbox;
		protected TextBox TransferUpdateResolutionTextbox;
		protected TextBox UploadCapTextbox;
		protected TextBox DownloadCapTextbox;
		protected TextBox PassiveHostIPTextbox;
		protected TextBox DataPortRangeMinTextbox;
		protected TextBox DataPortRangeMaxTextbox;
		/// <summary>
		/// Declared here for the tab layout. No code in this class reads it or the tab strip.
		/// </summary>
		protected MultiPage ServerEditMultiPage;
		protected TabStrip ServerEditTabStrip;
		protected Button AddNewButton;
		/// <summary>
		/// The grid's column 0 edits the host IP mask and column 1 is a drop-down column for Allow
		/// or Deny. The rows are keyed by GUID.
		/// </summary>
		protected DataGrid DomainsDataGrid;
		protected Button AddNewExclusionButton;
		/// <summary>
		/// The grid's column 0 edits the host IP mask and column 1 is a drop-down column for the
		/// exclusion kind. The rows are keyed by GUID.
		/// </summary>
		protected DataGrid ExclusionsDatagrid;
		protected Button AddScriptButton;
		/// <summary>
		/// The grid's column 2 is the start type and column 3 is the enabled state, both as
		/// drop-down columns. The rows are keyed by GUID.
		/// </summary>
		protected DataGrid ScriptsDatagrid;

#region Methods

		/// <summary>
		/// Called at the end of a successful RefreshData and from OnAutoUpdateControls. It only
		/// sets the Enabled state of controls and never writes to the session objects, apart from
		/// rebuilding the interface list.
		/// </summary>
		private void ControlsUpdate()
		{
			// update available control state based on checkbox states

			DefaultListenPortTextbox.Enabled		= DefaultListenPortCheckbox.Checked;
			// An unchecked limit box leaves its textbox disabled, but the textbox keeps its
			// number, and SaveButton_Click still checks and saves it.
			ServerLoginLimitTextbox.Enabled			= ServerLoginLimitCheckbox.Checked;
			// The chained assignment gives both ban textboxes the value of BanIPCheckbox.Checked.
			BanRetryLimitTextbox.Enabled			= BanRetryIntervalTextbox.Enabled = BanIPCheckbox.Checked;
			BanLoginFailuresCountTextbox.Enabled	= BanLoginFailuresCheckbox.Checked;
			UploadCapTextbox.Enabled				= UseUploadCapCheckbox.Checked;
			DownloadCapTextbox.Enabled				= UseDownloadCapCheckbox.Checked;
			PassiveHostIPTextbox.Enabled			= PassiveHostIPCheckbox.Checked;
			// The minimum and maximum port textboxes switch on and off together.
			DataPortRangeMinTextbox.Enabled			= DataPortRangeMaxTextbox.Enabled = DataPortRangeCheckbox.Checked;
			// This is inverted: choosing the default interface disables the list of specific
			// interfaces.
			InterfacesCheckboxList.Enabled			= !UseDefaultInterfaceCheckbox.Checked;
			// This sets Enabled, not Checked, on BlockUnlistedDomainsCheckbox. It is enabled
			// together with the Add button whenever restricted access is checked.
			AddNewButton.Enabled					= BlockUnlistedDomainsCheckbox.Enabled = RestrictedAccessCheckbox.Checked;
			DomainsDataGrid.Enabled					= RestrictedAccessCheckbox.Checked;
			ExclusionsDatagrid.Enabled				= AddNewExclusionButton.Enabled	= HostIPExclusionsCheckbox.Checked;
			// The dropdown's value is the string form of SSLCertificateVerification, so the
			// comparison is against the string "2". Any other value disables both the issuer list
			// and its label.
			IssuerCertDropdownlist.Enabled			= IssuerCertLabel.Enabled = SSLVerificationDropdownlist.SelectedValue=="2";
			// Disabling the grid greys out its rows but does not change the scripts held in
			// Session.
			ScriptsDatagrid.Enabled					= ScriptingSubsystemCheckbox.Checked;

			// special case to handle checked items

			if (Session["server_config_object"]!=null && InterfacesCheckboxList.Enabled)
			{
				// The list is rebuilt only when it is enabled and a settings object is in Session.
				// Selections come from the stored interfaces object's IsInterfaceEnabled, not from
				// the posted check states.
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerInterfacesClass InterfacesObject = (CServerInterfacesClass)ServerSettings.GetInterfacesObject();

				if (InterfacesObject!=null)
				{
					// Clearing first keeps the list from holding each name twice. RefreshData or
					// view state may already have filled it.
					InterfacesCheckboxList.Items.Clear();

					// Each element of the returned array is cast to string by the foreach. An
					// element of any other type would throw InvalidCastException.
					Object[] InterfaceList = (Object[])InterfacesObject.GetInterfaceList();

					foreach(string InterfaceName in InterfaceList)
					{
						ListItem ListItem = new ListItem(InterfaceName);
						ListItem.Value = InterfaceName;

						ListItem.Selected = InterfacesObject.IsInterfaceEnabled(InterfaceName);

						InterfacesCheckboxList.Items.Add(ListItem);
					}
				}
			}
		}

		/// <summary>
		/// When Open returns false, nothing is put in Session, the controls keep their markup
		/// defaults and ControlsUpdate is not run. Every later handler then finds Session empty and
		/// does nothing.
		/// </summary>
		private void RefreshData()
		{
			// create new objects

			CServerSettingsClass ServerSettings = new CServerSettingsClass();
			
			// load data

			if (ServerSettings.Open("","UNIVERSAL"))
			{
				// keep objects across postbacks

				Session["server_config_object"] = ServerSettings;

				// A fresh scripts object is created on each refresh and replaces any earlier one
				// in Session. The scripts grid, its handlers and SaveButton_Click all work on this
				// instance.
				CServerScriptsClass ServerScripts = new CServerScriptsClass();
				Session["server_scripts_object"] = ServerScripts;

				// load configuration and update page

				ServerNameTextbox.Text			= ServerSettings.ServerName;
				DefaultFolderTextbox.Text		= ServerSettings.DefaultFolder;
				// Numbers are shown as strings here. SaveButton_Click turns them back with
				// Convert.ToInt32 after its whole-number check.
				DefaultListenPortTextbox.Text	= Convert.ToString(ServerSettings.DefaultPort);
				ServerLoginLimitTextbox.Text	= Convert.ToString(ServerSettings.MaximumLogins);
				BanRetryLimitTextbox.Text		= Convert.ToString(ServerSettings.MaximumLoginAttempts);
				BanRetryIntervalTextbox.Text	= Convert.ToString(ServerSettings.MinumumConnectionInterval);
				ServerBanIntervalTextbox.Text	= Convert.ToString(ServerSettings.BanInterval);
				BanLoginFailuresCountTextbox.Text = Convert.ToString(ServerSettings.MaximumLoginFailures);
				ScriptExecutionTimeoutTextbox.Text = Convert.ToString(ServerSettings.ScriptTimeout);
				DataConnectionEstablishmentTimeoutTextbox.Text = Convert.ToString(ServerSettings.DataConnectionTimeout);
				DataTransferInactivityTimeoutTextbox.Text = Convert.ToString(ServerSettings.DataTransferTimeout);
				StatusUpdateResolutionTextbox.Text = Convert.ToString(ServerSettings.StatusUpdateResolution);
				TransferUpdateResolutionTextbox.Text = Convert.ToString(ServerSettings.TransferUpdateResolution);
				UploadCapTextbox.Text			= Convert.ToString(ServerSettings.UploadBandwidthCap);
				DownloadCapTextbox.Text			= Convert.ToString(ServerSettings.DownloadBandwidthCap);
				PassiveHostIPTextbox.Text		= ServerSettings.PassiveHostIP;
				DataPortRangeMinTextbox.Text	= Convert.ToString(ServerSettings.MinimumDataPortRange);
				DataPortRangeMaxTextbox.Text	= Convert.ToString(ServerSettings.MaximumDataPortRange);
				// Each checkbox mirrors one boolean setting. SaveButton_Click writes the same
				// pairs back, so adding a setting needs a line in both places.
				DefaultListenPortCheckbox.Checked = ServerSettings.UseDefaultPort;
				ServerLoginLimitCheckbox.Checked= ServerSettings.UseServerMax;
				AutoOnlineCheckbox.Checked		= ServerSettings.AutoActivateOnStartup;
				ReportRealTimeStatisticsCheckbox.Checked = ServerSettings.ReportRealtimeStats;
				CaseSensitiveNamesCheckbox.Checked = ServerSettings.UseCaseSensitiveUserNames;
				CaseSensitivePasswordsCheckbox.Checked = ServerSettings.UseCaseSensitivePasswords;
				LogClientActivityCheckbox.Checked= ServerSettings.LogClientActivity;
				CacheUserDatabaseCheckbox.Checked = ServerSettings.EnableDatabaseCaching;
				LocalFileTimeCheckbox.Checked	= ServerSettings.UseLocalTimeFileListing;
				ShowFileOwnershipCheckbox.Checked = ServerSettings.ShowFileOwnership;
				DeleteToRecyclebinCheckbox.Checked = ServerSettings.DeleteToRecycleBin;
				RememberSiteStateCheckbox.Checked= ServerSettings.RememberServerState;
				DetectIPAddressChangesCheckbox.Checked = ServerSettings.DetectIPAddressChange; 
				AutoCorrectPrivateIPsCheckbox.Checked = ServerSettings.AutoDetectPrivateDataIPs;
				BindDataIPtoControlIPCheckbox.Checked = ServerSettings.BindDataIPtoControlIP;
				BindRFCDefaultPortCheckbox.Checked= ServerSettings.BindRFCDataPort;
				UseUploadCapCheckbox.Checked	= ServerSettings.UseUploadBandwidthCap;
				UseDownloadCapCheckbox.Checked	= ServerSettings.UseDownloadBandwidthCap;
				RestrictedAccessCheckbox.Checked= ServerSettings.UseDomainRestrictions;
				BlockUnlistedDomainsCheckbox.Checked= ServerSettings.BlockUnspecifiedDomains;
				HostIPExclusionsCheckbox.Checked= ServerSettings.UseIPExclusions;
				ScriptingSubsystemCheckbox.Checked= ServerSettings.EnableScripting;
				PassiveHostIPCheckbox.Checked	= ServerSettings.UsePassiveIP;
				DataPortRangeCheckbox.Checked	= ServerSettings.UseDataPortRange;
				UseDefaultInterfaceCheckbox.Checked= ServerSettings.UseDefaultInterface;
				BanIPCheckbox.Checked			= ServerSettings.BanHammeringIPs;
				BanLoginFailuresCheckbox.Checked= ServerSettings.AutoBanOnLoginFailures;
				ValidateHomeFolderCheckbox.Checked= ServerSettings.ValidateHomeFolder;
				// Each stored integer is matched against the dropdown's item values by its string
				// form. A stored value with no matching item makes the SelectedValue setter throw.
				SSLSecurityDropdownlist.SelectedValue= Convert.ToString(ServerSettings.SSLSecurityMode);
				SSLAuthenticationDropdownlist.SelectedValue= Convert.ToString(ServerSettings.SSLAuthenticationType);
				SSLVerificationDropdownlist.SelectedValue = Convert.ToString(ServerSettings.SSLCertificateVerification);
				DataConnectionTypeDropDownlist.SelectedValue= Convert.ToString(ServerSettings.DataConnectionConfig);
				PasswordFormatDropdownlist.SelectedValue= Convert.ToString(ServerSettings.DefaultPasswordFormat);
	
				// interface list

				CServerInterfacesClass InterfacesObject = (CServerInterfacesClass)ServerSettings.GetInterfacesObject();

				// No Clear is done here because this runs only on the first request, when the list
				// is still empty.
				if (InterfacesObject!=null)
				{
					Object[] InterfaceList = (Object[])InterfacesObject.GetInterfaceList();

					// The name serves as both text and value. SaveButton_Click passes the value
					// back to EnableInterface or DisableInterface.
					foreach(string InterfaceName in InterfaceList)
					{
						ListItem ListItem = new ListItem(InterfaceName);
						ListItem.Value = InterfaceName;

						ListItem.Selected = InterfacesObject.IsInterfaceEnabled(InterfaceName);

						InterfacesCheckboxList.Items.Add(ListItem);
					}
				}

				// domain restrictions data grid

				UpdateDomainsDatagrid();

				// IP exclusions data grid

				UpdateExclusionsDatagrid();

				// scripts data grid

				UpdateScriptsDatagrid();


				// SSL

				CCertificateHelperClass CertHelper;
				// Item and Certificates are reused for both the server and the issuer certificate
				// lists.
				ListItem Item;
				Object[] Certificates;

				// server certificate

				ServerCertDropDownList.Items.Add("");

				// The blank item added just above comes before the certificate entries. It is the
				// fallback selection when the stored ID is not listed.
				CertHelper = new CCertificateHelperClass();

				// If the "MY" store fails to open, the list holds only the blank item.
				if (CertHelper.Open("MY"))
				{
					// Each hash ID becomes an item value, with GetCertificateName giving its text.
					// The value is what SaveButton_Click stores as ServerCertificateHashID.
					Certificates = (Object[])CertHelper.GetHashIDs();

					foreach(string CertHashID in Certificates)
					{
						Item = new ListItem(CertHelper.GetCertificateName(CertHashID),CertHashID);
						ServerCertDropDownList.Items.Add(Item);
					}
				}

				// Setting SelectedValue to an ID that is not in the list would throw, so the list
				// is searched first. For example, a stored ID whose certificate has left the store
				// selects the blank item instead.
				if (ServerCertDropDownList.Items.FindByValue(ServerSettings.ServerCertificateHashID) == null)
				{
					// select blank since certificate wasnt found

					Item = ServerCertDropDownList.Items.FindByText("");

					if (Item != null)
					{
						Item.Selected = true;
					}
				}
				else
				{
					// select the server cert

					ServerCertDropDownList.SelectedValue = ServerSettings.ServerCertificateHashID;
				}

				// issuer certificate

				IssuerCertDropdownlist.Items.Add("");

				// A new helper instance reads the "ROOT" store for the issuer list.
				CertHelper = new CCertificateHelperClass();

				// If this store fails to open, only the blank issuer item is offered.
				if (CertHelper.Open("ROOT"))
				{
					Certificates = (Object[])CertHelper.GetHashIDs();

					foreach(string CertHashID in Certificates)
					{
						Item = new ListItem(CertHelper.GetCertificateName(CertHashID),CertHashID);
						IssuerCertDropdownlist.Items.Add(Item);
					}
				}

				// This follows the same rule as the server certificate: an issuer ID not in the
				// list selects the blank item instead of throwing.
				if (IssuerCertDropdownlist.Items.FindByValue(ServerSettings.IssuerCertificateHashID) == null)
				{
					// select blank since certificate wasnt found

					Item = IssuerCertDropdownlist.Items.FindByText("");

					if (Item != null)
					{
						Item.Selected = true;
					}
				}
				else
				{
					// select the issuer cert

					IssuerCertDropdownlist.SelectedValue = ServerSettings.IssuerCertificateHashID;
				}

				// update controls

				ControlsUpdate();
			}
		}

		/// <summary> 
		///      Repeat data for the scripts data grid.
		/// </summary>
		private void UpdateScriptsDatagrid()
		{
			// The table is rebuilt from the session scripts object on every call. Grid edits
			// therefore show at once, although they are stored only by SaveChanges in
			// SaveButton_Click.
			if (Session["server_scripts_object"]!=null)
			{
				CServerScriptsClass ScriptsObject = (CServerScriptsClass)Session["server_scripts_object"];
			
				if (ScriptsObject!=null)
				{
					// The list holds script GUIDs, and each one is cast to string by the foreach
					// below.
					Object[] ScriptsList = (Object[])ScriptsObject.GetScriptsIDList();

					// table
			
					DataSet MyDataSet=new DataSet("Scripts");
	
					// The column order matters. The update handler reads the edit controls from
					// cells 2 and 3, and the drop-down sources below are set on grid columns 2 and
					// 3.
					MyDataSet.Tables.Add();
					MyDataSet.Tables[0].Columns.Add("Name");		//0
					MyDataSet.Tables[0].Columns.Add("File Name");	//1
					MyDataSet.Tables[0].Columns.Add("Start Type");	//2
					MyDataSet.Tables[0].Columns.Add("Enabled");		//3
					MyDataSet.Tables[0].Columns.Add("GUID");		//4

					// populate with script data

					foreach(string ScriptGUID in ScriptsList)
					{
						// Empty IDs are skipped, so they get no row and cannot be edited.
						if (ScriptGUID.Length>0)
						{
							DataRow dr=MyDataSet.Tables[0].NewRow();
							dr["Name"]				= ScriptsObject.GetScriptName(ScriptGUID);
							dr["File Name"]			= ScriptsObject.GetScriptFileName(ScriptGUID);
							// The automatic start type shows as Automatic and any other value as
							// Manual. These texts must match the dropdown items below and the
							// strings compared in ScriptsDatagrid_UpdateCommand.
							dr["Start Type"]		= ScriptsObject.GetStartType(ScriptGUID) == (int)CServerScriptsClass.EXECUTION_START_TYPE.AUTOMATIC ? "Automatic":"Manual";
							// The words "True" and "False" must match the choices below and the
							// text compared in ScriptsDatagrid_UpdateCommand.
							dr["Enabled"]			= ScriptsObject.GetEnableStatus(ScriptGUID) ? "True":"False";
							dr["GUID"]				= ScriptGUID;	
							MyDataSet.Tables[0].Rows.Add(dr);
						}
					}

					// set drop down for script execution type

					ArrayList Choices = new ArrayList();

					Choices.Add("Automatic");	//0
					Choices.Add("Manual");		//1

					// The cast requires grid column 2 to be a MyCustomColumn.DropDownColumn. A
					// column of another type would throw InvalidCastException here.
					MyCustomColumn.DropDownColumn MyDropDownColumn1 = (MyCustomColumn.DropDownColumn)ScriptsDatagrid.Columns[2];
					// Each call sets a new choices list, and it must be set before DataBind for
					// the edit row to show the drop-down.
					MyDropDownColumn1.DataSource = Choices;

					// set drop down for enabled state

					Choices = new ArrayList();

					Choices.Add("True");		//0
					Choices.Add("False");		//1

					// Column 3 gets the True or False choices in the same way.
					MyCustomColumn.DropDownColumn MyDropDownColumn2 = (MyCustomColumn.DropDownColumn)ScriptsDatagrid.Columns[3];
					MyDropDownColumn2.DataSource = Choices;

					// bind

					ScriptsDatagrid.DataSource=MyDataSet;
					// Keying rows by GUID lets the handlers turn e.Item.ItemIndex into the
					// script's GUID through DataKeys.
					ScriptsDatagrid.DataKeyField="GUID";
					// If EditItemIndex was set by a handler, binding renders that row with edit
					// controls.
					ScriptsDatagrid.DataBind();
				}
			}
		}

		/// <summary> 
		///      Repeat data for the domains restrictions data grid.
		/// </summary>
		private void UpdateDomainsDatagrid()
		{
			// The restrictions object is fetched from the session settings object on each call, so
			// added, changed or deleted entries show after rebinding.
			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerRestrictionsClass RestrictionsObject = (CServerRestrictionsClass)ServerSettings.GetRestrictionsObject();

				if (RestrictionsObject!=null)
				{
					// Each element of the list is a restriction GUID, cast to string by the loop
					// below.
					Object[] RestrictionsList = (Object[])RestrictionsObject.GetRestrictionsIDList();

					// table
			
					DataSet MyDataSet=new DataSet("Domains");
	
					MyDataSet.Tables.Add();
					MyDataSet.Tables[0].Columns.Add("Host IP Mask");	//0
					MyDataSet.Tables[0].Columns.Add("Restriction Type");//1
					MyDataSet.Tables[0].Columns.Add("GUID");			//2

					// populate with restrictions data

					foreach(string RestrictionsGUID in RestrictionsList)
					{
						// Empty GUIDs are skipped and produce no row.
						if (RestrictionsGUID.Length>0)
						{
							DataRow dr=MyDataSet.Tables[0].NewRow();
							dr["Host IP Mask"]		= RestrictionsObject.GetHostIPMask(RestrictionsGUID);
							// Type 0 displays as "Allow" and every other value as "Deny". For
							// example, the DENY_ACCESS type used by AddNewButton_Click shows
							// "Deny" unless its value is 0.
							dr["Restriction Type"]	= RestrictionsObject.GetRestrictionType(RestrictionsGUID) == 0 ? "Allow":"Deny";
							dr["GUID"]				= RestrictionsGUID;	
							MyDataSet.Tables[0].Rows.Add(dr);
						}
					}

					// set drop down for deny allow type

					ArrayList Choices = new ArrayList();

					// These texts must match the case-insensitive comparisons in
					// DomainsDataGrid_UpdateCommand.
					Choices.Add("Allow");	//0
					Choices.Add("Deny");		//1

					MyCustomColumn.DropDownColumn MyDropDownColumn = (MyCustomColumn.DropDownColumn)DomainsDataGrid.Columns[1];
					MyDropDownColumn.DataSource = Choices;

					// bind

					DomainsDataGrid.DataSource=MyDataSet;
					// The GUID key is what the update and delete handlers read back through
					// DataKeys.
					DomainsDataGrid.DataKeyField="GUID";
					DomainsDataGrid.DataBind();
				}
			}
		}

		/// <summary> 
		///      Repeat data for the IP exclusions data grid.
		/// </summary>
		private void UpdateExclusionsDatagrid()
		{
			// This builds the exclusions table in the same way as the domains grid, from the
			// exclusions object of the session settings.
			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerExclusionsClass ExclusionsObject = (CServerExclusionsClass)ServerSettings.GetExclusionsObject();

				if (ExclusionsObject!=null)
				{
					Object[] ExclusionsList = (Object[])ExclusionsObject.GetExclusionsIDList();

					// table
			
					DataSet MyDataSet=new DataSet("Exclusions");
	
					MyDataSet.Tables.Add();
					MyDataSet.Tables[0].Columns.Add("Host IP Mask");		//0
					MyDataSet.Tables[0].Columns.Add("Exclusion Type");		//1
					MyDataSet.Tables[0].Columns.Add("GUID");				//2

					// populate with exclusions data

					foreach(string ExclusionsGUID in ExclusionsList)
					{
						// Empty GUIDs are skipped and produce no row.
						if (ExclusionsGUID.Length>0)
						{
							DataRow dr=MyDataSet.Tables[0].NewRow();

							dr["Host IP Mask"]		= ExclusionsObject.GetHostIPMask(ExclusionsGUID);
							
							// Each known exclusion type maps to one label. Any other value shows
							// "Unknown", which is not among the drop-down choices.
							switch(ExclusionsObject.GetExclusionType(ExclusionsGUID))
							{
								case (int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_BANDWIDTH:
									dr["Exclusion Type"]= "Bandwidth Caps";
									break;
								case (int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_FXP_CLIENT:
									dr["Exclusion Type"]= "FXP Client";
									break;
								case (int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_FXP_SERVER:
									dr["Exclusion Type"]= "FXP Server";
									break;
								case (int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_RETRYBAN:
									dr["Exclusion Type"]= "Retry Ban";
									break;
								case (int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_HAMMERBAN:
									dr["Exclusion Type"]= "Hammer Ban";
									break;
								default:
									dr["Exclusion Type"]= "Unknown";
									break;
							}
							
							dr["GUID"]				= ExclusionsGUID;	
							MyDataSet.Tables[0].Rows.Add(dr);
						}
					}

					// set drop down for exclusion type

					ArrayList Choices = new ArrayList();

					// These five labels must match the switch above and the comparisons in
					// ExclusionsDatagrid_UpdateCommand word for word, apart from case.
					Choices.Add("Bandwidth Caps");	//0
					Choices.Add("FXP Client");		//1
					Choices.Add("FXP Server");		//2
					Choices.Add("Retry Ban");		//3
					Choices.Add("Hammer Ban");		//4

					MyCustomColumn.DropDownColumn MyDropDownColumn = (MyCustomColumn.DropDownColumn)ExclusionsDatagrid.Columns[1];
					MyDropDownColumn.DataSource = Choices;

					// bind

					ExclusionsDatagrid.DataSource=MyDataSet;
					// The GUID key lets the exclusion handlers find the entry for the clicked row.
					ExclusionsDatagrid.DataKeyField="GUID";
					ExclusionsDatagrid.DataBind();
				}
			}
		}

		// returns false if not authenticated
		private bool CheckAuthentication()
		{
			// The user passes only if the session flag exists and is true and the forms identity
			// is authenticated. A missing flag counts as not authenticated.
			if (Session["Authenticated"] == null || 
				(bool)Session["Authenticated"] == false ||
				!User.Identity.IsAuthenticated)
			{
				// The flag is reset and the forms ticket cleared before redirecting, so a stale
				// session cannot pass the check later.
				Session["Authenticated"] = false;
				FormsAuthentication.SignOut();
				// Passing true ends the response, which throws ThreadAbortException. The return
				// false is kept for the caller's check.
				Response.Redirect("login.aspx", true);
				return false;
			}

			return true;
		}

#endregion

#region Event Handlers

		/// <summary>
		/// On postbacks nothing is reloaded. Controls keep their posted and view-state values, and
		/// the session objects carry any grid edits.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Each request, postbacks included, is checked before any other work.
			if (!CheckAuthentication())
				return;

			if (!Page.IsPostBack)
			{
				// bind the menu

				NavMenu.DataSource = Server.MapPath("menu.xml");
				// Binding happens only on the first request, which is enough because the menu
				// keeps its state across postbacks.
				NavMenu.DataBind(); 

				// update data

				RefreshData();
			}
		}

		/// <summary>
		/// It is not attached in InitializeComponent. Whichever control raises it gets the enabled
		/// states re-applied through ControlsUpdate.
		/// </summary>
		public void OnAutoUpdateControls(object sender, EventArgs e)
		{
			ControlsUpdate();
		}

#region Domain Datagrid Handlers

		/// <summary>
		/// The edit controls are read from the first control of cells 0 and 1 of the row being
		/// edited. The new values go only into the session restrictions object until
		/// SaveButton_Click saves the settings.
		/// </summary>
		public void DomainsDataGrid_UpdateCommand(object source, DataGridCommandEventArgs e)
		{
			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerRestrictionsClass RestrictionsObject = (CServerRestrictionsClass)ServerSettings.GetRestrictionsObject();

				if (RestrictionsObject!=null)
				{
					// The row index is turned into the restriction GUID through the DataKeyField
					// set in UpdateDomainsDatagrid.
					string GUID = DomainsDataGrid.DataKeys[e.Item.ItemIndex].ToString();

					TextBox IPMask			= (TextBox)e.Item.Cells[0].Controls[0];
					DropDownList Type	= (DropDownList)e.Item.Cells[1].Controls[0];

					RestrictionsObject.SetHostIPMask(GUID,IPMask.Text);

					// The comparison ignores case. "Deny" writes DENY_ACCESS and "Allow" writes 0,
					// which matches how the grid shows type 0. Any other text leaves the type
					// unchanged.
					if (string.Compare(Type.SelectedValue,"deny",true)==0)
					{
						RestrictionsObject.SetRestrictionType(GUID,(int)CServerRestrictionsClass.RESTRICTION_TYPE.DENY_ACCESS);
					}

					if (string.Compare(Type.SelectedValue,"allow",true)==0)
					{
						RestrictionsObject.SetRestrictionType(GUID,0);
					}

					// Resetting the index before rebinding takes the grid out of edit mode.
					DomainsDataGrid.EditItemIndex = -1;
					UpdateDomainsDatagrid();
				}
			}
		}

		/// <summary>
		/// Only the index is set here. Rebinding then draws that row with the column's edit
		/// controls.
		/// </summary>
		public void DomainsDataGrid_EditCommand(object source, DataGridCommandEventArgs e)
		{
			DomainsDataGrid.EditItemIndex = e.Item.ItemIndex;
			UpdateDomainsDatagrid();
		}

		/// <summary>
		/// The entry is removed from the session object at once, but it stays in the stored
		/// settings until SaveButton_Click saves them.
		/// </summary>
		public void DomainsDataGrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerRestrictionsClass RestrictionsObject = (CServerRestrictionsClass)ServerSettings.GetRestrictionsObject();

				if (RestrictionsObject!=null)
				{
					string GUID = DomainsDataGrid.DataKeys[e.Item.ItemIndex].ToString();

					RestrictionsObject.RemoveEntry(GUID);

					UpdateDomainsDatagrid();
				}
			}
		}

		/// <summary>
		/// Edits are discarded simply by leaving edit mode and rebinding from the unchanged session
		/// object.
		/// </summary>
		public void DomainsDataGrid_CancelCommand(object source, DataGridCommandEventArgs e)
		{
			DomainsDataGrid.EditItemIndex = -1;
			UpdateDomainsDatagrid();
		}

		/// <summary>
		/// Adds an entry to the session restrictions object with a placeholder mask and DENY_ACCESS
		/// type. It shows as a new grid row for the user to edit, and it is saved only through
		/// SaveButton_Click.
		/// </summary>
		private void AddNewButton_Click(object sender, System.EventArgs e)
		{
			// create a new restriction record and reload

			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerRestrictionsClass RestrictionsObject = (CServerRestrictionsClass)ServerSettings.GetRestrictionsObject();

				if (RestrictionsObject!=null)
				{
					RestrictionsObject.AddEntry("new.domain.entry.edit.me",(int)CServerRestrictionsClass.RESTRICTION_TYPE.DENY_ACCESS);
					UpdateDomainsDatagrid();
				}
			}
	
		}

#endregion

		/// <summary>
		/// The flow is: validate the numbers, copy every control into the session settings object,
		/// set the interfaces, save the settings, save the scripts, then ask the server to reload.
		/// If no settings object is in Session, nothing happens.
		/// </summary>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			//Save any changes back out

			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];

				// Nothing is copied unless every number field holds a whole number.
				if (!Utility.HoldNumbers(DefaultListenPortTextbox, ServerLoginLimitTextbox, BanRetryLimitTextbox, BanRetryIntervalTextbox,
					ServerBanIntervalTextbox, BanLoginFailuresCountTextbox, ScriptExecutionTimeoutTextbox, DataConnectionEstablishmentTimeoutTextbox,
					DataTransferInactivityTimeoutTextbox, StatusUpdateResolutionTextbox, TransferUpdateResolutionTextbox, UploadCapTextbox,
					DownloadCapTextbox, DataPortRangeMinTextbox, DataPortRangeMaxTextbox))
				{
					// Returning here leaves the session object untouched. The user can correct the
					// fields and save again without losing grid edits.
					ServerConfigSubTitleLabel.Text = "Not saved: the number fields need whole numbers";
					return;
				}

				// update general page

				ServerSettings.ServerName			= ServerNameTextbox.Text;
				ServerSettings.DefaultFolder		= DefaultFolderTextbox.Text;
				// The check above has already passed, so these conversions are expected to
				// succeed.
				ServerSettings.DefaultPort			= Convert.ToInt32(DefaultListenPortTextbox.Text);
				ServerSettings.MaximumLogins		= Convert.ToInt32(ServerLoginLimitTextbox.Text);
				ServerSettings.MaximumLoginAttempts	= Convert.ToInt32(BanRetryLimitTextbox.Text);
				ServerSettings.MinumumConnectionInterval= Convert.ToInt32(BanRetryIntervalTextbox.Text);
				ServerSettings.BanInterval			= Convert.ToInt32(ServerBanIntervalTextbox.Text);
				ServerSettings.MaximumLoginFailures	= Convert.ToInt32(BanLoginFailuresCountTextbox.Text);
				ServerSettings.ScriptTimeout		= Convert.ToInt32(ScriptExecutionTimeoutTextbox.Text);
				ServerSettings.DataConnectionTimeout= Convert.ToInt32(DataConnectionEstablishmentTimeoutTextbox.Text);
				ServerSettings.DataTransferTimeout	= Convert.ToInt32(DataTransferInactivityTimeoutTextbox.Text);
				ServerSettings.StatusUpdateResolution= Convert.ToInt32(StatusUpdateResolutionTextbox.Text);
				ServerSettings.TransferUpdateResolution= Convert.ToInt32(TransferUpdateResolutionTextbox.Text);
				ServerSettings.UploadBandwidthCap	= Convert.ToInt32(UploadCapTextbox.Text);
				ServerSettings.DownloadBandwidthCap	= Convert.ToInt32(DownloadCapTextbox.Text);
				ServerSettings.PassiveHostIP		= PassiveHostIPTextbox.Text;
				ServerSettings.MinimumDataPortRange	= Convert.ToInt32(DataPortRangeMinTextbox.Text);
				ServerSettings.MaximumDataPortRange	= Convert.ToInt32(DataPortRangeMaxTextbox.Text);
				ServerSettings.UseDefaultPort		= DefaultListenPortCheckbox.Checked;
				ServerSettings.UseServerMax			= ServerLoginLimitCheckbox.Checked;
				ServerSettings.AutoActivateOnStartup= AutoOnlineCheckbox.Checked;
				ServerSettings.ReportRealtimeStats	= ReportRealTimeStatisticsCheckbox.Checked;
				ServerSettings.UseCaseSensitiveUserNames= CaseSensitiveNamesCheckbox.Checked;
				ServerSettings.UseCaseSensitivePasswords= CaseSensitivePasswordsCheckbox.Checked;
				ServerSettings.LogClientActivity	= LogClientActivityCheckbox.Checked;
				ServerSettings.EnableDatabaseCaching= CacheUserDatabaseCheckbox.Checked;
				ServerSettings.UseLocalTimeFileListing= LocalFileTimeCheckbox.Checked;
				ServerSettings.ShowFileOwnership	= ShowFileOwnershipCheckbox.Checked;
				ServerSettings.DeleteToRecycleBin	= DeleteToRecyclebinCheckbox.Checked;
				ServerSettings.RememberServerState	= RememberSiteStateCheckbox.Checked;
				ServerSettings.DetectIPAddressChange= DetectIPAddressChangesCheckbox.Checked; 
				ServerSettings.AutoDetectPrivateDataIPs= AutoCorrectPrivateIPsCheckbox.Checked;
				ServerSettings.BindDataIPtoControlIP= BindDataIPtoControlIPCheckbox.Checked;
				ServerSettings.BindRFCDataPort		= BindRFCDefaultPortCheckbox.Checked;
				ServerSettings.UseUploadBandwidthCap= UseUploadCapCheckbox.Checked;
				ServerSettings.UseDownloadBandwidthCap= UseDownloadCapCheckbox.Checked;
				ServerSettings.UseDomainRestrictions= RestrictedAccessCheckbox.Checked;
				ServerSettings.BlockUnspecifiedDomains= BlockUnlistedDomainsCheckbox.Checked;
				ServerSettings.UseIPExclusions		= HostIPExclusionsCheckbox.Checked;
				ServerSettings.EnableScripting		= ScriptingSubsystemCheckbox.Checked;
				ServerSettings.UsePassiveIP			= PassiveHostIPCheckbox.Checked;
				ServerSettings.UseDataPortRange		= DataPortRangeCheckbox.Checked;
				ServerSettings.UseDefaultInterface	= UseDefaultInterfaceCheckbox.Checked;
				ServerSettings.AutoBanOnLoginFailures= BanLoginFailuresCheckbox.Checked;
				ServerSettings.BanHammeringIPs		= BanIPCheckbox.Checked;
				ServerSettings.ValidateHomeFolder	= ValidateHomeFolderCheckbox.Checked;
				// The dropdown values are parsed back into the integers that RefreshData showed as
				// strings.
				ServerSettings.SSLSecurityMode		= Convert.ToInt32(SSLSecurityDropdownlist.SelectedValue);
				ServerSettings.SSLAuthenticationType= Convert.ToInt32(SSLAuthenticationDropdownlist.SelectedValue);
				ServerSettings.SSLCertificateVerification= Convert.ToInt32(SSLVerificationDropdownlist.SelectedValue);
				ServerSettings.DataConnectionConfig	= Convert.ToInt32(DataConnectionTypeDropDownlist.SelectedValue);
				ServerSettings.DefaultPasswordFormat= Convert.ToInt32(PasswordFormatDropdownlist.SelectedValue);
				// If the blank item is selected, its value is stored as the hash ID.
				ServerSettings.ServerCertificateHashID= ServerCertDropDownList.SelectedValue;
				ServerSettings.IssuerCertificateHashID= IssuerCertDropdownlist.SelectedValue;

				// interface list

				CServerInterfacesClass InterfacesObject = (CServerInterfacesClass)ServerSettings.GetInterfacesObject();

				if (InterfacesObject!=null)
				{
					// Every listed interface gets an explicit enable or disable call, so
					// unselected items are turned off, not left as they were.
					foreach ( ListItem Item in InterfacesCheckboxList.Items)
					{
						if (Item.Selected)
						{
							InterfacesObject.EnableInterface(Item.Value);
						}
						else
						{
							InterfacesObject.DisableInterface(Item.Value);
						}
					}
				}

				// save server configuration

				ServerSettings.Save();

				// save scripts data

				if (Session["server_scripts_object"]!=null)
				{
					// The scripts object is saved on its own and only after the settings. Script
					// edits reach storage only through this call.
					CServerScriptsClass ScriptsObject = (CServerScriptsClass)Session["server_scripts_object"];
			
					if (ScriptsObject!=null)
					{
						ScriptsObject.SaveChanges();
					}
				}

				// reload server config

				CServerClass ServerObject = new CServerClass();
				// A new server object is created just to ask for a reload, which happens after
				// both saves have run.
				ServerObject.ReloadServerSettings();
			}
		}

		/// <summary>
		/// Adds a placeholder exclusion of type EXCLUDE_BANDWIDTH to the session object, which
		/// shows as "Bandwidth Caps" until it is edited and saved.
		/// </summary>
		private void AddNewExclusionButton_Click(object sender, System.EventArgs e)
		{
			// create a new exclusion record and reload

			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerExclusionsClass ExclusionsObject = (CServerExclusionsClass)ServerSettings.GetExclusionsObject();

				if (ExclusionsObject!=null)
				{
					ExclusionsObject.AddEntry("new.domain.entry.edit.me",(int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_BANDWIDTH);
					UpdateExclusionsDatagrid();
				}
			}
	
		}

#region IPExclusions Datagrid Handlers

		/// <summary>
		/// This works like the domains update. It reads the mask textbox and type dropdown of the
		/// edited row and writes them to the session exclusions object.
		/// </summary>
		public void ExclusionsDatagrid_UpdateCommand(object source, DataGridCommandEventArgs e)
		{
			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerExclusionsClass ExclusionsObject = (CServerExclusionsClass)ServerSettings.GetExclusionsObject();

				if (ExclusionsObject!=null)
				{
					// The GUID comes from the DataKeyField set in UpdateExclusionsDatagrid.
					string GUID = ExclusionsDatagrid.DataKeys[e.Item.ItemIndex].ToString();

					TextBox IPMask			= (TextBox)e.Item.Cells[0].Controls[0];
					DropDownList Type	= (DropDownList)e.Item.Cells[1].Controls[0];

					ExclusionsObject.SetHostIPMask(GUID,IPMask.Text);

					// At most one of these case-insensitive comparisons can match. Text that
					// matches none of the five labels leaves the exclusion type unchanged.
					if (string.Compare(Type.SelectedValue,"Bandwidth Caps",true)==0)
					{
						ExclusionsObject.SetExclusionType(GUID,(int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_BANDWIDTH);
					}

					if (string.Compare(Type.SelectedValue,"FXP Client",true)==0)
					{
						ExclusionsObject.SetExclusionType(GUID,(int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_FXP_CLIENT);
					}

					if (string.Compare(Type.SelectedValue,"FXP Server",true)==0)
					{
						ExclusionsObject.SetExclusionType(GUID,(int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_FXP_SERVER);
					}

					if (string.Compare(Type.SelectedValue,"Retry Ban",true)==0)
					{
						ExclusionsObject.SetExclusionType(GUID,(int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_RETRYBAN);
					}

					if (string.Compare(Type.SelectedValue,"Hammer Ban",true)==0)
					{
						ExclusionsObject.SetExclusionType(GUID,(int)CServerExclusionsClass.EXCLUSION_TYPES.EXCLUDE_HAMMERBAN);
					}

					// Leaving edit mode and rebinding shows the stored mapping, for example "Retry
					// Ban" for EXCLUDE_RETRYBAN.
					ExclusionsDatagrid.EditItemIndex = -1;
					UpdateExclusionsDatagrid();
				}
			}
		}

		/// <summary>
		/// Marks the clicked row for editing and rebinds so its edit controls appear.
		/// </summary>
		public void ExclusionsDatagrid_EditCommand(object source, DataGridCommandEventArgs e)
		{
			ExclusionsDatagrid.EditItemIndex = e.Item.ItemIndex;
			UpdateExclusionsDatagrid();
		}

		/// <summary>
		/// The exclusion is removed from the session object only. It stays in the stored settings
		/// until the next save.
		/// </summary>
		public void ExclusionsDatagrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			if (Session["server_config_object"]!=null)
			{
				CServerSettingsClass ServerSettings = (CServerSettingsClass)Session["server_config_object"];
				CServerExclusionsClass ExclusionsObject = (CServerExclusionsClass)ServerSettings.GetExclusionsObject();

				if (ExclusionsObject!=null)
				{
					string GUID = ExclusionsDatagrid.DataKeys[e.Item.ItemIndex].ToString();

					ExclusionsObject.RemoveEntry(GUID);

					UpdateExclusionsDatagrid();
				}
			}
		}

		/// <summary>
		/// Cancelling leaves edit mode without writing anything.
		/// </summary>
		public void ExclusionsDatagrid_CancelCommand(object source, DataGridCommandEventArgs e)
		{
			ExclusionsDatagrid.EditItemIndex = -1;
			UpdateExclusionsDatagrid();
		}

#endregion


#region Scripts Datagrid Handlers

		/// <summary>
		/// Only the start type and enabled state are edited here. The name and file name cells are
		/// not read.
		/// </summary>
		public void ScriptsDatagrid_UpdateCommand(object source, DataGridCommandEventArgs e)
		{
			if (Session["server_scripts_object"]!=null)
			{
				CServerScriptsClass ScriptsObject = (CServerScriptsClass)Session["server_scripts_object"];

				if (ScriptsObject != null)
				{
					string GUID = ScriptsDatagrid.DataKeys[e.Item.ItemIndex].ToString();

					// Cells 2 and 3 line up with the Start Type and Enabled columns built in
					// UpdateScriptsDatagrid.
					DropDownList StartTypeList= (DropDownList)e.Item.Cells[2].Controls[0];
					DropDownList EnableList	= (DropDownList)e.Item.Cells[3].Controls[0];

					// Any text other than "Automatic", ignoring case, sets MANUAL, so the
					// two-choice drop-down always yields one of the two types.
					if (string.Compare(StartTypeList.SelectedValue,"Automatic",true)==0)
					{
						ScriptsObject.SetStartType(GUID,(int)CServerScriptsClass.EXECUTION_START_TYPE.AUTOMATIC);
					}
					else
					{
						ScriptsObject.SetStartType(GUID,(int)CServerScriptsClass.EXECUTION_START_TYPE.MANUAL);
					}

					// Only "True", ignoring case, enables the script. Every other value disables
					// it.
					if (string.Compare(EnableList.SelectedValue,"True",true)==0)
					{
						ScriptsObject.SetEnableStatus(GUID,true);
					}
					else
					{
						ScriptsObject.SetEnableStatus(GUID,false);
					}

					// The change stays in the session scripts object until SaveChanges runs in
					// SaveButton_Click.
					ScriptsDatagrid.EditItemIndex = -1;
					UpdateScriptsDatagrid();
				}
			}
		}

		/// <summary>
		/// Marks the clicked script row for editing and rebinds.
		/// </summary>
		public void ScriptsDatagrid_EditCommand(object source, DataGridCommandEventArgs e)
		{
			ScriptsDatagrid.EditItemIndex = e.Item.ItemIndex;
			UpdateScriptsDatagrid();
		}

		/// <summary>
		/// Leaves edit mode and rebinds from the unchanged session scripts object.
		/// </summary>
		public void ScriptsDatagrid_CancelCommand(object source, DataGridCommandEventArgs e)
		{
			ScriptsDatagrid.EditItemIndex = -1;
			UpdateScriptsDatagrid();
		}

#endregion


#endregion

#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches the Load and button Click handlers. It runs before
		/// base.OnInit so they are in place before the page raises Load and postback events.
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
			this.AddNewExclusionButton.Click += new System.EventHandler(this.AddNewExclusionButton_Click);
			this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
			this.AddNewButton.Click += new System.EventHandler(this.AddNewButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
#endregion

		
	}
}
