/*
 * Lists the server's account names in a grid keyed by user name. Its row commands either redirect
 * to edituser.aspx with the name, or delete the account, clear the user DB cache and rebuild the
 * list. Page_Load checks the session flag and the forms identity, binds the menu from menu.xml,
 * and fills the grid on the first load only.
 */
namespace PelbeLix
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for users.
	/// </summary>
	public class users : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DataGrid UsersDataGrid;
		protected System.Web.UI.WebControls.LinkButton AddNewUserBtn;
		protected System.Web.UI.WebControls.Button Button1;

		private void RefreshData()
		{
			BMFTPRealTimeStats.CServerClass iserver = new BMFTPRealTimeStats.CServerClass();
			// The result is cast to object[], and each element is cast to string by the foreach.
			// Empty names are skipped.
			object[] s = (object[])iserver.GetAccountList("");

			DataSet ds = new DataSet("Users");
			ds.Tables.Add();
			ds.Tables[0].Columns.Add("User Name");
			foreach(string str in s)
			{
				if(str.Length > 0)
				{
					DataRow dr0 = ds.Tables[0].NewRow();
					dr0["User Name"] = str;
					ds.Tables[0].Rows.Add(dr0);
				}
			}

			UsersDataGrid.DataSource = ds;
			// Setting DataKeyField makes DataKeys[ItemIndex] return the user name that ItemCommand
			// works with.
			UsersDataGrid.DataKeyField="User Name";
			UsersDataGrid.DataBind();
		}

		/** Check Authentication token **/
		private bool CheckAuthentication()
		{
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
				NavMenu.DataSource = Server.MapPath("menu.xml");
				NavMenu.DataBind();
			}
			else
			{
				return;
			}
			// Postbacks skip the reload here, and the Reload button or the delete command rebuilds
			// the list instead.
			if(this.Page.IsPostBack == true)
				return;

			RefreshData();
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
			this.Button1.Click += new System.EventHandler(this.OnReload);
			this.UsersDataGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.UsersDataGrid_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OnReload(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		public void OnAddNewUser(object sender, System.EventArgs e)
		{
			Response.Redirect("./createuser.aspx");
		}

		private void UsersDataGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName == "Edit User")
			{
				// UrlEncode keeps names with spaces or '&' intact in the ProfileName query value.
				Response.Redirect("~/edituser.aspx?ProfileName=" + Server.UrlEncode(UsersDataGrid.DataKeys[e.Item.ItemIndex].ToString()));
				return;
			}

			if(e.CommandName == "Delete User")
			{
				BMFTPRealTimeStats.CServerClass iserver = new BMFTPRealTimeStats.CServerClass();
				iserver.DeleteAccount("", UsersDataGrid.DataKeys[e.Item.ItemIndex].ToString());
                // The cache is cleared after the delete, and RefreshData then rebuilds the grid so
                // the deleted name drops out of the list.
                iserver.ClearUserDBCache();
				RefreshData();
				return;
			}
		}
	}
}
