/*
 * Renders an admin page that shows a status table read from a BMFTPRealTimeStats.CServerClass
 * object, with buttons to bring the server online or offline and to open or close the site.
 * Page_Load checks the session flag and the forms identity and redirects to login.aspx if either
 * fails. Otherwise it binds the navigation menu from menu.xml and builds the table on the first
 * load only. Each button handler makes a fresh server object, acts only when the online state
 * allows it, and then calls RefreshData so the grid and the enabled buttons show the new state.
 */
namespace PelbeLix
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for serverstatuslabel.
	/// </summary>
	public class ServerStatusLabel : System.Web.UI.Page
	{
		protected skmMenu.Menu NavMenu;

		protected System.Web.UI.WebControls.DataGrid StatusDataGrid;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Button OnlineBtn;
		protected System.Web.UI.WebControls.Button SiteOpenBtn;
		protected System.Web.UI.WebControls.Button OfflineBtn;
		protected System.Web.UI.WebControls.Button SiteCloseBtn;
		protected System.Web.UI.WebControls.Button RefreshButton;
		protected System.Web.UI.WebControls.Label Label1;

		/// <summary>
		/// Scales a kilobyte figure down in steps of 1024 and sets the matching unit. For example,
		/// 3,000,000 becomes 2929.69, which is still above 1024, so it becomes about 2.86 with
		/// units "GB". Values at or below 1024, including zero and negatives, stay unchanged as
		/// "KB". Nothing goes beyond GB.
		/// </summary>
		private void TrimSize(ref double db_orig, ref string units)
		{
			if (db_orig > 1024)
			{
				double rs = db_orig/1024;
				if (rs > 1024)
				{
					db_orig = rs/1024;
					units = "GB";
				}
				else
				{
					db_orig = rs;
					units = "MB";
				}
			}
			else
			{
				units = "KB";
			}
		}

		private void RefreshData()
		{
			// One variable is shared by every TrimSize call and each call overwrites it, so each
			// row must read units straight after its own TrimSize call.
			string units = "";
			BMFTPRealTimeStats.CServerClass iserver = new BMFTPRealTimeStats.CServerClass();

			// Builds a one-table DataSet with "Information Item" and "Value" columns. Each block
			// below adds one row, and the rows appear in the grid in the order they are added.
			DataSet ds = new DataSet("Status");
			ds.Tables.Add();
			ds.Tables[0].Columns.Add("Information Item");
			ds.Tables[0].Columns.Add("Value");

			DataRow dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Server State";
			if (iserver.IsOnline)
				dr0["Value"] = "Online";
			else
				dr0["Value"] = "Offline";
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Site State";
			if (iserver.IsSiteOpen)
				dr0["Value"] = "Open";
			else
				dr0["Value"] = "Closed";
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Server Name";
			dr0["Value"] = iserver.ServerName;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Version String";
			dr0["Value"] = iserver.VersionString;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "TimeZone";
			dr0["Value"] = iserver.TimeZoneName;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Uptime";
			// Uptime is the web server's current local time minus the server's StartTime, taken at
			// the moment of refresh.
			dr0["Value"] = DateTime.Now - iserver.StartTime;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Connected Users";
			dr0["Value"] = iserver.ConnectedUsers;
			ds.Tables[0].Rows.Add(dr0);

			// The downloaded and uploaded totals are treated as kilobytes and scaled by TrimSize
			// before they are formatted.
			double dbDataDown = iserver.KBDownloaded;
			TrimSize(ref dbDataDown, ref units);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Data Downloaded";
			// The format adds thousands separators and two decimals and puts negatives in
			// parentheses. For example, 1,500,000 KB becomes 1464.84 and is shown as "1,464.84
			// MB".
			dr0["Value"] = dbDataDown.ToString("#,##0.00;(#,##0.00)") + " " + units;
			ds.Tables[0].Rows.Add(dr0);

			double dbDataUp = iserver.KBUploaded;
			TrimSize(ref dbDataUp, ref units);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Data Uploaded";
			dr0["Value"] = dbDataUp.ToString("#,##0.00;(#,##0.00)") + " " + units;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Files Downloaded";
				dr0["Value"] = iserver.FilesDownloaded;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Files Uploaded";
			dr0["Value"] = iserver.FilesUploaded;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Active Downloads";
			dr0["Value"] = iserver.ActiveDownloads;
			ds.Tables[0].Rows.Add(dr0);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Active Uploads";
			dr0["Value"] = iserver.ActiveUploads;
			ds.Tables[0].Rows.Add(dr0);

			// The current and peak bandwidth figures go through the same KB-to-GB scaling, and
			// "/s" is added after the unit.
			double bwdown = iserver.DownloadBandwidth;
			TrimSize(ref bwdown, ref units);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Current Download Bandwidth";
			dr0["Value"] = bwdown.ToString("#,##0.00;(#,##0.00)") + " " + units + "/s";
			ds.Tables[0].Rows.Add(dr0);

			double bwup = iserver.UploadBandwidth;
			TrimSize(ref bwup, ref units);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Current Upload Bandwidth";
			dr0["Value"] = bwup.ToString("#,##0.00;(#,##0.00)") + " " + units + "/s";
			ds.Tables[0].Rows.Add(dr0);

			double peakbwdown = iserver.PeakDownloadBandwidth;
			TrimSize(ref peakbwdown, ref units);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Peak Download Bandwidth";
			dr0["Value"] = peakbwdown.ToString("#,##0.00;(#,##0.00)") + " " + units + "/s";
			ds.Tables[0].Rows.Add(dr0);

			double peakbwup = iserver.PeakUploadBandwidth;
			TrimSize(ref peakbwup, ref units);

			dr0 = ds.Tables[0].NewRow();
			dr0["Information Item"] = "Peak Upload Bandwidth";
			dr0["Value"] = peakbwup.ToString("#,##0.00;(#,##0.00)") + " " + units + "/s";
			ds.Tables[0].Rows.Add(dr0);

			StatusDataGrid.DataSource = ds;
			StatusDataGrid.DataBind();

			// ServiceController.Status throws if no service with this name is installed.
			// Online needs the server to be offline and its Windows service to be running. The
			// other three buttons need the server to be online.
			using (System.ServiceProcess.ServiceController iService = new System.ServiceProcess.ServiceController("BMFTP-RELEASE"))
				OnlineBtn.Enabled = (iserver.IsOnline == false && iService.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Running) == true);
			// OfflineBtn and the two site buttons follow only the online state. OnlineBtn also
			// depends on the service check above.
			OfflineBtn.Enabled = iserver.IsOnline;
			SiteOpenBtn.Enabled = iserver.IsOnline;
			SiteCloseBtn.Enabled = iserver.IsOnline;
		}

		/** Check Authentication token **/
		private bool CheckAuthentication()
		{
			// Fails when the session flag is missing or false, or when the forms identity is not
			// authenticated. The cast assumes a bool is stored under "Authenticated". On failure
			// it resets the flag to false, signs out, and redirects to login.aspx.
			if(Session["Authenticated"] == null || ((bool)Session["Authenticated"] == false || !base.User.Identity.IsAuthenticated))
			{
				Session["Authenticated"] = false;
				System.Web.Security.FormsAuthentication.SignOut(); 
				Response.Redirect("login.aspx");
				return false;
			}
			return true;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(CheckAuthentication() == true)
			{
				// The menu is bound on every authenticated request, postbacks included, because
				// this comes before the postback check.
				NavMenu.DataSource = Server.MapPath("menu.xml");
				NavMenu.DataBind();
			}
			else
			{
				return;
			}
			// On a postback the clicked button's handler runs after Load and calls RefreshData
			// itself, so the table is not rebuilt here.
			if(this.Page.IsPostBack == true)
				return;

			RefreshData();
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The click and Load handlers are attached in InitializeComponent before base.OnInit runs,
		/// so they are in place when later page events fire.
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
			this.OnlineBtn.Click += new System.EventHandler(this.OnServerOnline);
			this.OfflineBtn.Click += new System.EventHandler(this.OnServerOffline);
			this.SiteOpenBtn.Click += new System.EventHandler(this.OnOpenSite);
			this.SiteCloseBtn.Click += new System.EventHandler(this.OnCloseSite);
			this.RefreshButton.Click += new System.EventHandler(this.OnRefresh);
			this.ID = "ServerStatusLabel";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OnServerOnline(object sender, System.EventArgs e)
		{
			// The online state is read again from a new server object rather than from the table
			// shown on the page. OpenServer runs only while the server is offline, and the service
			// check used to enable the button is not repeated here.
			BMFTPRealTimeStats.CServer iserver = new BMFTPRealTimeStats.CServerClass();
			if(iserver.IsOnline == false)
			{
				iserver.OpenServer();
				RefreshData();
			}
		}

		private void OnOpenSite(object sender, System.EventArgs e)
		{
			BMFTPRealTimeStats.CServer iserver = new BMFTPRealTimeStats.CServerClass();
			// Opening the site requires the server to be online; otherwise the click does nothing
			// and the table is not refreshed.
			if(iserver.IsOnline == true)
			{
				iserver.OpenSite();
				RefreshData();
			}
		}

		private void OnServerOffline(object sender, System.EventArgs e)
		{
			BMFTPRealTimeStats.CServer iserver = new BMFTPRealTimeStats.CServerClass();
			if(iserver.IsOnline == true)
			{
				iserver.CloseServer();
				RefreshData();
			}
		}

		private void OnCloseSite(object sender, System.EventArgs e)
		{
			BMFTPRealTimeStats.CServer iserver = new BMFTPRealTimeStats.CServerClass();
			// As with the other handlers, the grid is refreshed only when the action actually ran.
			if(iserver.IsOnline == true)
			{
				iserver.CloseSite("");
				RefreshData();
			}
		}

		private void OnRefresh(object sender, System.EventArgs e)
		{
			RefreshData();
		}
	}
}
