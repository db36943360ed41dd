/*
 * Creates a user account, either standalone or as a member of a group picked from the server's
 * group list, with an optional home folder. On first load the group drop-down is filled and the
 * password box is prefilled with a generated string. RefreshData enables the group controls only
 * while the group radio button is checked. OnCreateNewUser validates the input, creates the
 * account, sets the root folder path when a home folder is given, clears the server's user
 * database cache and redirects to users.aspx. Any creation failure leaves the user on the page
 * with a generic status message.
 */
namespace PelbeLix
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using skmMenu;

	/// <summary>
	///		Summary description for createuser.
	///	</summary>
	public class createuser : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox PasswordTextBox;
		protected System.Web.UI.WebControls.TextBox HomeFolderTextbox;
		protected System.Web.UI.WebControls.RadioButton NormalAccountRadioButton;
		protected System.Web.UI.WebControls.RadioButton GroupAccountRadioButton;
		protected System.Web.UI.WebControls.DropDownList GroupsDropDownList;
		protected System.Web.UI.WebControls.Label StatusLabel;
		protected skmMenu.Menu NavMenu;
		protected System.Web.UI.WebControls.TextBox ProfileNameTextBox;
		protected System.Web.UI.WebControls.Button CreateNewUserButton;
		protected System.Web.UI.WebControls.Button CancelButton;
		protected System.Web.UI.WebControls.Label SelectGroupLabel;
		protected System.Web.UI.WebControls.Label HomeFolderLabel;
		protected System.Web.UI.WebControls.Label HomeFolderHintLabel;
	
		/// <summary>
		/// The label and the drop-down both take the group radio button's checked state, so they
		/// are active only for group accounts.
		/// </summary>
		private void RefreshData( )
		{
			SelectGroupLabel.Enabled = GroupsDropDownList.Enabled = GroupAccountRadioButton.Checked;			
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
				BMFTPRealTimeStats.CServerClass obj = new BMFTPRealTimeStats.CServerClass();
				// Empty names in the returned array are skipped, so blank entries never appear in
				// the list.
				Array Groups = (Array) obj.GetGroupList("");

				foreach(string str in Groups)
				{
					if(str.Length>0)
					{
						GroupsDropDownList.Items.Add(str);
					}
				}
				// Prefilled only on the first load; OnCreateNewUser also generates one if the box
				// is empty when the form is submitted.
				PasswordTextBox.Text = Utility.RandomString(8, 1);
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
			this.NormalAccountRadioButton.CheckedChanged += new EventHandler(this.OnAccountType);
			this.GroupAccountRadioButton.CheckedChanged += new EventHandler(this.OnAccountType);
			this.CreateNewUserButton.Click += new EventHandler(this.OnCreateNewUser);
			this.CancelButton.Click += new EventHandler(this.OnCancel);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OnAccountType(object sender, EventArgs e)
		{
			RefreshData();
		}

		private void OnCreateNewUser(object sender, EventArgs e)
		{
			// Checks run in order. A missing profile name stops here, an empty password is
			// replaced rather than rejected, and a group account also needs a selected, non-empty
			// group.
			if(ProfileNameTextBox.Text.Length <= 0)
			{
				StatusLabel.Text = "Please enter a profile name";
				return;
			}
			if(PasswordTextBox.Text.Length <= 0)
			{
				PasswordTextBox.Text = Utility.RandomString(8,1);
			}
			if(GroupAccountRadioButton.Checked)
			{
				if((GroupsDropDownList.SelectedItem==null) || GroupsDropDownList.SelectedItem.Text.Length<=0)
				{
					StatusLabel.Text = "Please select a group from the group list";
					return;
				}

				BMFTPRealTimeStats.CGroupClass obj = new BMFTPRealTimeStats.CGroupClass();
				// The group must open by its selected name before AddAccount can add the profile
				// to it. A failed Open and a failed AddAccount show the same message.
				if(obj.Open("",GroupsDropDownList.SelectedItem.Text))
				{
					if(obj.AddAccount("",ProfileNameTextBox.Text,PasswordTextBox.Text,0))						
					{
						// The home folder is applied after the account exists, by reopening the
						// user and setting its root folder's PathName. If Open fails or there is
						// no root folder, the path is not set, but the cache is still cleared and
						// the page still redirects.
						if(HomeFolderTextbox.Text.Length > 0)
						{
							BMFTPRealTimeStats.CUserClass objUser = new BMFTPRealTimeStats.CUserClass();
							if(objUser.Open("",ProfileNameTextBox.Text))
							{
								BMFTPRealTimeStats.CFolderClass objfolder = (BMFTPRealTimeStats.CFolderClass) objUser.GetRootFolder();
								if(objfolder != null)
								{
									objfolder.PathName = HomeFolderTextbox.Text;
								}
								objUser.Save();
							}
						}
						// The cache is cleared before the redirect, because Response.Redirect ends
						// the request and later lines would not run.
						BMFTPRealTimeStats.CServerClass dbobj = new BMFTPRealTimeStats.CServerClass();
						dbobj.ClearUserDBCache( );
						Response.Redirect("./users.aspx");
					}
					else
					{
						StatusLabel.Text = "User account creation failed. No error information available";
					}
				}
				else
				{
					StatusLabel.Text = "User account creation failed. No error information available";
				}
			}
			else
			{						
				BMFTPRealTimeStats.CUserClass obj = new BMFTPRealTimeStats.CUserClass();
				// Create also receives the home folder text. The block below also writes it as the
				// root folder path when it is not empty.
				if(obj.Create("",ProfileNameTextBox.Text, PasswordTextBox.Text, 0, HomeFolderTextbox.Text))
				{
					if(HomeFolderTextbox.Text.Length > 0)
					{
						// A fresh CUserClass is opened by profile name to edit the account that
						// Create just made.
						obj = null;
						obj = new BMFTPRealTimeStats.CUserClass();
						if(obj.Open("",ProfileNameTextBox.Text))
						{
							BMFTPRealTimeStats.CFolderClass objfolder = (BMFTPRealTimeStats.CFolderClass) obj.GetRootFolder();
							if(objfolder != null)
							{
								objfolder.PathName = HomeFolderTextbox.Text;
							}
							obj.Save();
						}
					}
					BMFTPRealTimeStats.CServerClass dbobj = new BMFTPRealTimeStats.CServerClass();
					dbobj.ClearUserDBCache( );
					Response.Redirect("./users.aspx");
				}
				else
				{
					StatusLabel.Text = "User account creation failed. No error information available";
				}
			}
		}
		private void OnCancel(object sender, EventArgs e)
		{
			Response.Redirect("./users.aspx");
		}
		
	}
}
