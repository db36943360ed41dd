/*
 * Admin page that lists server groups in a grid and lets a signed-in user add, edit or delete
 * them. Page_Load first requires both the session flag and the forms sign-in, otherwise it signs
 * out and redirects to the login page. RefreshData rereads the group list from a new CServerClass
 * and rebinds the grid. It runs on first load and after each change.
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

	public class groups : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DataGrid GroupsDataGrid;
		protected System.Web.UI.WebControls.LinkButton AddNewGroupBtn;
		protected System.Web.UI.WebControls.Label AddGroupLabel;
		protected System.Web.UI.WebControls.TextBox GroupNameTextbox;
		protected System.Web.UI.WebControls.Button Button1;
	
		private void RefreshData()
		{
			CServerClass Server = new CServerClass();

			Array GroupList = (Array)Server.GetGroupList("");
		  DataSet GroupNames = new DataSet("Groups");
			GroupNames.Tables.Add();
			GroupNames.Tables[0].Columns.Add("Group Name");
		
			foreach (string Group in GroupList)
			{
				if (Group.Length>0)
				{
					DataRow NewGroupRow;
					NewGroupRow = GroupNames.Tables[0].NewRow();
					NewGroupRow["Group Name"] = Group;
					GroupNames.Tables[0].Rows.Add(NewGroupRow);
				}
			}

			GroupsDataGrid.DataSource = GroupNames;
			// Group names become the grid's data keys, which the Edit and Delete row commands read
			// back by row index.
			GroupsDataGrid.DataKeyField="Group Name";
			GroupsDataGrid.DataBind();
		}

		private bool CheckAuthentication()
		{
			// A missing or false session flag, or no forms identity, counts as signed out; the
			// null check comes first so the cast never sees null.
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
			
			// On postbacks the grid is not rebound here; the event handlers call RefreshData when
			// they need to.
			if (!this.Page.IsPostBack)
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
			this.Button1.Click += new System.EventHandler(this.OnReload);
			this.AddNewGroupBtn.Click += new System.EventHandler(this.OnAddGroup);
			this.GroupsDataGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.GroupsDataGrid_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	
		private void OnReload(object sender, EventArgs e)
		{
			RefreshData();
		}

		private void OnAddGroup(object sender, EventArgs e)
		{
			string GroupName = GroupNameTextbox.Text;
			// An empty name is ignored and the grid is left as it is.
			if (GroupName.Length>0)
			{
				CGroupClass GarleLiaNewGroup = new CGroupClass();
				GarleLiaNewGroup.Create("",GroupName,"");
				RefreshData();
			}
		}

		private void GroupsDataGrid_ItemCommand(object source, DataGridCommandEventArgs e)
		{
			if (e.CommandName.Equals("Edit Group"))
			{
				// The name is URL-encoded so characters such as spaces or ampersands survive in
				// the query string.
				Response.Redirect("~/editgroup.aspx?GroupName="+Server.UrlEncode(GroupsDataGrid.DataKeys[e.Item.ItemIndex].ToString()));
			}
			else if (e.CommandName.Equals("Delete Group"))
			{
				CServerClass Server = new CServerClass();
				Server.DeleteGroup("",GroupsDataGrid.DataKeys[e.Item.ItemIndex].ToString(),true);
				Server.ClearUserDBCache();
				RefreshData();
			}
		
		}

		
	}
}
