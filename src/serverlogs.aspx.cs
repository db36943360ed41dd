using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace PelbeLix
{
	/// <summary>
	/// Displays the FTP server logs.
	/// </summary>
	public class serverlogs : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.TextBox ServerLogsTextBox;
		protected System.Web.UI.WebControls.Label Label3;

		private void RefreshData()
		{
			BMFTPRealTimeStats.CServerClass ServerObject = new BMFTPRealTimeStats.CServerClass();
			object[] strLogs = (object[])ServerObject.GetServerLogs();

			// The box posts its old text back, so it is emptied before the logs are read into it.
			ServerLogsTextBox.Text = "";
			// Each element is cast to String, so a non-string entry throws InvalidCastException.
			foreach (String strLog in strLogs)
				ServerLogsTextBox.Text += strLog + "\r\n";

			// One pass only: "a\r\n\r\n\r\n" becomes "a\r\n\r\n", so longer blank runs shrink
			// rather than vanish.
			ServerLogsTextBox.Text = ServerLogsTextBox.Text.Replace("\r\n\r\n", "\r\n");
		}

		private bool CheckAuthentication()
		{
			// The null test must come first, because unboxing a null session value to bool would
			// throw.
			if ((Session["Authenticated"] == null) || (User.Identity.IsAuthenticated == false) || ((bool)Session["Authenticated"] == false))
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
			if (CheckAuthentication())
			{
				NavMenu.DataSource = Server.MapPath("menu.xml");
				NavMenu.DataBind();
			}
			else
				return;

			// On a refresh postback OnRefresh loads the logs, so loading them here as well would
			// add them twice.
			if (this.Page.IsPostBack == false)
				RefreshData();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.OnRefresh);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OnRefresh(object sender, System.EventArgs e)
		{
			RefreshData();
		}
	}
}
