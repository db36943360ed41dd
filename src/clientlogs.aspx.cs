/*
 * Shows three single-column grids for one client chosen by the ClientID request value: download
 * history, upload history and client log lines. Each request first passes CheckAuthentication,
 * which needs both a true session flag and an authenticated forms identity, and then binds the
 * navigation menu from menu.xml. RefreshData gets the client from a new CServerClass and builds
 * one DataSet per grid from the string arrays the client returns. It runs on the first load and
 * again on each Refresh button click.
 */
namespace PelbeLix
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using skmMenu;

	/// <summary>
	///		Summary description for clientlogs.
	///	</summary>
	public class clientlogs : System.Web.UI.Page
	{
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DataGrid DownloadsDataGrid;
		protected System.Web.UI.WebControls.DataGrid UploadsDatagrid;
		protected System.Web.UI.WebControls.Label PageTitleLabel;
		protected System.Web.UI.WebControls.DataGrid ClientLogsDatagrid;
		protected System.Web.UI.WebControls.Button RefreshButton;
	
		/// <summary>
		/// Does nothing when no ClientID is supplied or the server returns no client for it, so the
		/// grids stay as they were. A ClientID that is not an integer makes Convert.ToInt32 throw
		/// FormatException.
		/// </summary>
		private void RefreshData()
		{
			// Check Session Variables
			if(Request.Params["ClientID"] != null)
			{
				PageTitleLabel.Text = "Client Logs: " + Server.HtmlEncode(Request.Params["ClientID"]);
				BMFTPRealTimeStats.CServerClass Servobj = new BMFTPRealTimeStats.CServerClass();
				BMFTPRealTimeStats.CClientClass Clobj = (BMFTPRealTimeStats.CClientClass) Servobj.GetClientObject(Convert.ToInt32(Request.Params["ClientID"]));
				if(Clobj != null)
				{
					Array Histories = (Array)Clobj.GetDownloadHistory();
					DataSet ds = new DataSet("DH");
					
					ds.Tables.Add(); 
					ds.Tables[0].Columns.Add("Download History");
					// Each array element is cast to string, and empty strings are skipped so blank
					// entries do not become empty rows.
					foreach(string str in Histories)
					{
						if(str.Length > 0)
						{
							DataRow objRow = ds.Tables[0].NewRow();
							objRow["Download History"] = Server.HtmlEncode(str);
							ds.Tables[0].Rows.Add(objRow);
						}
					}
					DownloadsDataGrid.DataSource = ds;
					DownloadsDataGrid.DataBind();

					Histories = (Array)Clobj.GetUploadHistory( );
					ds = new DataSet("UH");					
					ds.Tables.Add();
					ds.Tables[0].Columns.Add("Upload History");										

					foreach(string str in Histories)
					{
						if(str.Length > 0)
						{
							DataRow objRow = ds.Tables[0].NewRow();
							objRow["Upload History"] = Server.HtmlEncode(str);
							ds.Tables[0].Rows.Add(objRow);
						}
					}					
					UploadsDatagrid.DataSource = ds;
					UploadsDatagrid.DataBind();


					// Client Logs
					Histories = (Array)Clobj.GetClientLogs( );
					ds = new DataSet("CLOGS");					
					ds.Tables.Add();
					ds.Tables[0].Columns.Add("Client Logs");										

					foreach(string str in Histories)
					{
						if(str.Length > 0)
						{
							DataRow objRow = ds.Tables[0].NewRow();
							// Encoding runs before the space replacement so the inserted entities
							// are not encoded themselves. For example "a  b" becomes
							// "a&nbsp;&nbsp;b", which keeps the run of spaces that HTML would
							// otherwise collapse to one.
							objRow["Client Logs"] = Server.HtmlEncode(str).Replace(" ", "&nbsp;");
							ds.Tables[0].Rows.Add(objRow);
						}
					}					
					ClientLogsDatagrid.DataSource = ds;
					ClientLogsDatagrid.DataBind();
				}
			}
		}

		/// <summary>
		/// Returns true only when the session flag is true and forms authentication reports an
		/// authenticated user. Otherwise it clears the flag, removes the forms cookie and redirects
		/// to login.aspx.
		/// </summary>
		private bool CheckAuthentication()
		{
			if(Session["Authenticated"] == null || !((bool)Session["Authenticated"]) )
			{
				Session["Authenticated"] = false;
				FormsAuthentication.SignOut();
				Response.Redirect("login.aspx");
				return false;
			}
			// Check User Credentials
			if(!this.User.Identity.IsAuthenticated)
			{	
				Session["Authenticated"] = false;
				FormsAuthentication.SignOut(); // remove the authenticate cookies
				// redirect user to login again
				Response.Redirect("login.aspx");
				return false;
			}

			return true;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(CheckAuthentication())
			{
				NavMenu.DataSource = Server.MapPath("menu.xml");
				NavMenu.DataBind();
			}
			else return;
			// The grids load only on the first request; the Refresh button reloads them through
			// OnRefresh.
			if(!this.Page.IsPostBack)
			{
				RefreshData();				
			}
		}

		#region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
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
			this.RefreshButton.Click += new EventHandler(this.OnRefresh);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OnRefresh(object sender, EventArgs e)
		{
			RefreshData();
		}
	}
}
