/*
 * Lists the clients the server currently reports in a grid and lets the user kick a client or open
 * its log page. After the same session and forms check the other pages use, RefreshData splits the
 * server's newline-separated ClientIDs string, looks up each client and adds one row for each
 * client found. The grid's key field is the client ID. OnItemCommand reads that key by row index,
 * then either calls KickID or redirects to clientlogs.aspx with the ID in the query string.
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
	using System.Text.RegularExpressions;

	/// <summary>
	///		Summary description for clients.
	///	</summary>
	public class clients : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DataGrid ClientsDataGrid;
		protected System.Web.UI.WebControls.Button Button1;
		
		private void RefreshData()
		{						
			BMFTPRealTimeStats.CServerClass obj = new BMFTPRealTimeStats.CServerClass();
			// Splits on CRLF only. For example "12\r\n15\r\n" yields "12", "15" and a trailing
			// empty string, which the length check below skips.
			Regex regex = new Regex("\r\n");
			string[] ids = regex.Split(obj.ClientIDs);

			// Register a dataset to bind the DataGrid with
			DataSet ds = new DataSet("Status");

			// Add a DataTable to the DataSet that holds client info
			ds.Tables.Add();
			ds.Tables[0].Columns.Add("Client ID");
			ds.Tables[0].Columns.Add("Profile");
			ds.Tables[0].Columns.Add("IP Address");
			ds.Tables[0].Columns.Add("Login Date");
			ds.Tables[0].Columns.Add("KiloBytes Uploaded/Downloaded");
			ds.Tables[0].Columns.Add("Files Uploaded/Downloaded");
			ds.Tables[0].Columns.Add("Activity");
			ds.Tables[0].Columns.Add("Current Folder");
			
			foreach(string id in ids)
			{
				if(id.Length>0)
				{
					// An ID whose client comes back null is left out rather than producing an
					// empty row.
					BMFTPRealTimeStats.CClientClass clnt = (BMFTPRealTimeStats.CClientClass) obj.get_GetClient(Convert.ToInt32(id));
					if(clnt != null)
					{
						DataRow dr = ds.Tables[0].NewRow();
						dr["Client ID"] = id;
						// The text fields are HTML-encoded so their content shows as text in the
						// grid's HTML.
						dr["Profile"] = Server.HtmlEncode(clnt.Profilename);
						dr["IP Address"] = clnt.RemoteIP;
						dr["Login Date"] = clnt.LoginDate;
						dr["KiloBytes Uploaded/Downloaded"] = clnt.KBUploaded + " / " + clnt.KBDownloaded + "";
						dr["Files Uploaded/Downloaded"] = clnt.FilesUploaded + " / " + clnt.FilesDownloaded + "";
						dr["Activity"] = Server.HtmlEncode(clnt.Activity);
						dr["Current Folder"] = Server.HtmlEncode(clnt.CurrentFolder);
						ds.Tables[0].Rows.Add(dr);
					}
				}
			}
			ClientsDataGrid.DataSource = ds; 			
			// DataKeyField makes DataKeys hold each row's client ID, and OnItemCommand depends on
			// that to find the client for a clicked row.
			ClientsDataGrid.DataKeyField = "Client ID";			
			ClientsDataGrid.DataBind();						
		}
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
			this.Button1.Click += new EventHandler(this.OnRefresh);
			this.ClientsDataGrid.ItemCommand += new DataGridCommandEventHandler(this.OnItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);			
		}
		#endregion

		private void OnRefresh(object sender, EventArgs e)
		{
			RefreshData();
		}

		private void OnItemCommand(object source, DataGridCommandEventArgs e)
		{
			if(e.CommandName == "Kick User")
			{
				BMFTPRealTimeStats.CServerClass obj = new BMFTPRealTimeStats.CServerClass();
				// The ID comes from DataKeys at the clicked row's index, not from the cell text.
				// The request thread then sleeps one second before the list is rebuilt.
				obj.KickID(Convert.ToInt32(ClientsDataGrid.DataKeys[e.Item.ItemIndex]), false);
				System.Threading.Thread.Sleep(1000);
				RefreshData();				
			}
			else if(e.CommandName == "View Logs")
			{
				// clientlogs.aspx reads this ClientID value back through Request.Params.
				Response.Redirect("~/clientlogs.aspx?ClientID=" + ClientsDataGrid.DataKeys[e.Item.ItemIndex].ToString());
			}
		}
		
	}
}
