/*
 * Shows whether the Windows service named BMFTP-RELEASE is stopped or running and offers a link to
 * start or stop it. After the session and forms authentication check, the first load hides both
 * placeholders and then makes exactly one visible, based on the ServiceController status. The
 * start and stop handlers check the status again, act only when it matches, and then redirect to
 * default.aspx.
 */
namespace PelbeLix
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Microsoft.Web.UI.WebControls;
	using System.ServiceProcess;
	using skmMenu;
	/// <summary>
	///		Summary description for webadmin.
	///	</summary>
	public class webadmin : System.Web.UI.Page
	{					
		protected skmMenu.Menu NavMenu;		
		
		protected System.Web.UI.WebControls.Label ServerOfflineLable;
		protected System.Web.UI.WebControls.LinkButton StartServiceBtn;

		protected System.Web.UI.WebControls.Label ServerOnlineLabel;		
		protected System.Web.UI.WebControls.LinkButton StopServiceBtn;
		protected System.Web.UI.WebControls.PlaceHolder ServerOfflinePH;
		protected System.Web.UI.WebControls.Label Label1;

		protected Microsoft.Web.UI.WebControls.TreeView TreeView1;		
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
				ServerOfflinePH.Visible = false;
				ServerOnlinePH.Visible = false;
				// The using statement covers the whole if/else, so the controller is disposed
				// after the status is read.
				using (ServiceController sc = new ServiceController("BMFTP-RELEASE"))
				if(sc.Status.Equals(ServiceControllerStatus.Stopped))
				{
					ServerOfflinePH.Visible = true;
					ServerOfflineLable.Text = "The FTP Service Service is currently stopped. Click on the start button to start it";
				}
				else
				{
					ServerOnlinePH.Visible = true;
					ServerOnlineLabel.Text = "The FTP Service Service is currently running. Click the stop button to stop the service.";
				}

			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Declared inside the designer region, but Page_Load uses it together with
		/// ServerOfflinePH.
		/// </summary>
		protected System.Web.UI.WebControls.PlaceHolder ServerOnlinePH;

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
			this.StartServiceBtn.Click += new EventHandler(this.OnStartFTPService);
			this.StopServiceBtn.Click += new EventHandler(this.OnStopFTPService);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OnStartFTPService(object sender, EventArgs e)
		{							
			// Start is requested only from Stopped. Start returns without waiting for the service
			// to reach Running, and the page redirects at once.
			using (ServiceController sc = new ServiceController("BMFTP-RELEASE"))
			if(sc.Status.Equals(ServiceControllerStatus.Stopped))
			{
				sc.Start();			
				Response.Redirect("default.aspx");
			}			
		}
		
		private void OnStopFTPService(object sender, EventArgs e)
		{
			// Stop is sent only when the status is exactly Running. In any other state nothing
			// happens and there is no redirect.
			using (ServiceController sc = new ServiceController("BMFTP-RELEASE"))
			if(sc.Status == ServiceControllerStatus.Running)
			{
				sc.Stop();
				Response.Redirect("default.aspx");
			}
		}
	}
}
