namespace PelbeLix
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.Security;

	public class logout : System.Web.UI.Page
	{
		/// <summary>
		/// Clears both the session flag and the forms cookie, so either test in the pages' sign-in
		/// check fails afterwards.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			Session["Authenticated"]=false;
			FormsAuthentication.SignOut();
			Response.Redirect("login.aspx");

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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
