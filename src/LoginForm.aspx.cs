namespace PelbeLix
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.Security;

	public class LoginForm : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label InfoLabelLogin;
		protected System.Web.UI.WebControls.LinkButton LoginButton;
		protected System.Web.UI.WebControls.RequiredFieldValidator Req1;
		protected System.Web.UI.WebControls.TextBox PasswordField;
		protected System.Web.UI.WebControls.TextBox UserNameField;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator4;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void OnLogin(object sender, System.EventArgs e)
		{
			// Checks the name and password against the credentials in the application
			// configuration.
			if (FormsAuthentication.Authenticate(UserNameField.Text,PasswordField.Text))
			{
				// True makes the sign-in cookie persistent. Other pages also require the session
				// flag, so the cookie alone is not enough; it is set before the redirect.
				Session["Authenticated"]= true;
				FormsAuthentication.RedirectFromLoginPage(UserNameField.Text, true);
			}
			else
			{
				// On failure the user stays on this page and only the message changes.
				InfoLabelLogin.Text="Login failed";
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
			this.LoginButton.Click += new EventHandler(this.OnLogin);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
