/*
 * Admin page that lists banned IP addresses in a grid and lets a signed-in user remove bans.
 * Page_Load checks the session flag and forms sign-in, redirecting to the login page otherwise,
 * and loads the list only on the first request. The refresh button and each delete reload it. The
 * grid's data keys hold the addresses, which the delete handler reads back by row index.
 */
namespace PelbeLix
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.Security;
	using BMFTPRealTimeStats;

	public class serverbans : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label PageTitleLabel;
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DataGrid BansDataGrid;
		protected System.Web.UI.WebControls.Button RefreshButton;
	
		private void RefreshData()
		{
			CServerClass Server = new CServerClass();
			Array BanList = (Array)(Server.GetIPBanList());
		  DataSet BannedIPs = new DataSet("BL");
			BannedIPs.Tables.Add();
			BannedIPs.Tables[0].Columns.Add("IP Address");
		
			foreach (string IPAddress in BanList)
			{
				// Empty strings in the returned list are skipped, so no blank rows appear.
				if (IPAddress.Length>0)
				{
					DataRow NewBanRow;
					NewBanRow = BannedIPs.Tables[0].NewRow();
					NewBanRow["IP Address"] = IPAddress;
					BannedIPs.Tables[0].Rows.Add(NewBanRow);
				}
			}
			
			BansDataGrid.DataSource=BannedIPs;
			BansDataGrid.DataKeyField="IP Address";
			BansDataGrid.DataBind();

		}

		private bool CheckAuthentication()
		{
			// Both the session flag set at login and the forms identity must hold; the flag alone
			// or the cookie alone is not enough.
			if (Session["Authenticated"]==null || !(bool)Session["Authenticated"] || !User.Identity.IsAuthenticated)
			{
				Session["Authenticated"] = false;
				FormsAuthentication.SignOut();
				Response.Redirect("login.aspx");
				return false;
			}

			return true;
		}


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
			
			if (!Page.IsPostBack)
			{
				RefreshData();
			}

		}

		#region Web Form Designer generated code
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
			this.RefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
			this.BansDataGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.BansDataGrid_DeleteCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		private void RefreshButton_Click(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		private void BansDataGrid_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			CServerClass Server = new CServerClass();
			Server.RemoveIPBan(BansDataGrid.DataKeys[e.Item.ItemIndex].ToString());
			// Waits one second after the removal before rereading the list.
			System.Threading.Thread.Sleep(1000);
			RefreshData();
		}
	}
}
