/*
 * Drives the account pages through a signed-in browser and checks two things after each action:
 * the HTML the page returns and the XML state file it writes to. Account and Groups reload that
 * file on every call, so they see writes a page made a moment earlier. Tests in the "site"
 * collection share one SiteFixture and xUnit does not run them in parallel. For that reason each
 * temporary ChangeState edit is undone in a finally block, so it cannot leak into later tests.
 */
using System.Xml.Linq;
using Xunit;

namespace PelbeLix.Tests;

/// <summary>users.aspx, createuser.aspx and groups.aspx on the FTP server stand-in.</summary>
[Collection("site")]
public class AccountTests
{
	readonly SiteFixture site;

	public AccountTests(SiteFixture site) => this.site = site;

	/// <summary>
	/// Gives null when no user element has that Profilename, which is how the delete and
	/// failed-create tests prove nothing was stored.
	/// </summary>
	XElement Account(string name) => XDocument.Load(site.StatePath).Descendants("user").FirstOrDefault(u => (string)u.Attribute("Profilename") == name);

	List<string> Groups() => XDocument.Load(site.StatePath).Descendants("group").Select(g => (string)g.Attribute("Name")).ToList();

	[Fact]
	public void UsersListsTheAccountsAndLinksToEditAndCreate()
	{
		var browser = site.SignedIn();
		var page = browser.Get("users.aspx");
		foreach (var name in new[] { "alice", "bob", "carol" })
			Assert.Contains(">" + name + "<", page.Html);
		// The Edit User link on carol's row must lead to edituser.aspx with her profile name in
		// the query string.
		Assert.Equal("/edituser.aspx?ProfileName=carol", browser.Post(page, page.LinkTarget(">carol<", "Edit User")).Url.PathAndQuery);
		Assert.EndsWith("/createuser.aspx", browser.Post(browser.Get("users.aspx"), "AddNewUserBtn").Url.AbsolutePath);
		// A name containing &, < and > checks that the list HTML-encodes account names: the page
		// must show R&amp;D &lt;2026&gt;.
		var undo = site.ChangeState(root => root.Element("users").Add(new XElement("user", new XAttribute("Profilename", "R&D <2026>"))));
		try
		{
			Assert.Contains(">R&amp;D &lt;2026&gt;<", browser.Get("users.aspx").Html);
		}
		finally
		{
			undo();
		}
	}

	[Fact]
	public void DeleteUserRemovesTheAccount()
	{
		var browser = site.SignedIn();
		var page = browser.Get("users.aspx");
		// This deletion is not undone, so no other test in this file uses the guest account.
		page = browser.Post(page, page.LinkTarget(">guest<", "Delete User"));
		Assert.DoesNotContain(">guest<", page.Html);
		Assert.Null(Account("guest"));
	}

	[Fact]
	public void CreateUserMakesANormalAccountWithThePrefilledPasswordAndHomeFolder()
	{
		var browser = site.SignedIn();
		var page = browser.Get("createuser.aspx");
		var password = page.Tag("PasswordTextBox")["value"];
		// The form prefills an eight-character alphanumeric password, and the stored account must
		// carry that same value.
		Assert.Matches("^[A-Za-z0-9]{8}$", password);
		page = browser.Post(page, button: "CreateNewUserButton", fields: new() { ["ProfileNameTextBox"] = "dave", ["HomeFolderTextbox"] = @"D:\Home\dave" });
		Assert.EndsWith("/users.aspx", page.Url.AbsolutePath);
		Assert.Contains(">dave<", page.Html);
		var dave = Account("dave");
		Assert.Equal(password, (string)dave.Attribute("Password"));
		Assert.Equal(@"D:\Home\dave", (string)dave.Elements("folder").Single(f => (string)f.Attribute("Kind") == "root").Attribute("PathName"));
		// A normal account may have no GroupName attribute or an empty one; IsNullOrEmpty accepts
		// both.
		Assert.True(string.IsNullOrEmpty((string)dave.Attribute("GroupName")));
	}

	[Fact]
	public void CreateUserMakesAGroupAccountInTheChosenGroup()
	{
		var browser = site.SignedIn();
		var page = browser.Get("createuser.aspx");
		// The group list starts disabled. Posting back with AccountType set to the group radio's
		// value must enable it.
		Assert.True(page.Disabled("GroupsDropDownList"));
		page = browser.Post(page, "GroupAccountRadioButton", fields: new() { ["AccountType"] = "GroupAccountRadioButton" });
		Assert.False(page.Disabled("GroupsDropDownList"));
		page = browser.Post(page, button: "CreateNewUserButton", fields: new() { ["ProfileNameTextBox"] = "erin", ["GroupsDropDownList"] = "staff" });
		Assert.EndsWith("/users.aspx", page.Url.AbsolutePath);
		Assert.Equal("staff", (string)Account("erin").Attribute("GroupName"));
	}

	[Fact]
	public void CreateUserSaysWhatIsMissingAndCancelGoesBack()
	{
		var browser = site.SignedIn();
		var page = browser.Post(browser.Get("createuser.aspx"), button: "CreateNewUserButton");
		Assert.Contains("Please enter a profile name", page.Text);
		// With no groups, the drop-down offers nothing to pick, so creating a group account must
		// fail with a message and store no user.
		var undo = site.ChangeState(root => root.Element("groups").RemoveNodes());
		try
		{
			page = browser.Post(browser.Get("createuser.aspx"), "GroupAccountRadioButton", fields: new() { ["AccountType"] = "GroupAccountRadioButton" });
			page = browser.Post(page, button: "CreateNewUserButton", fields: new() { ["ProfileNameTextBox"] = "frank" });
			Assert.Contains("Please select a group from the group list", page.Text);
			Assert.Null(Account("frank"));
		}
		finally
		{
			undo();
		}
		Assert.EndsWith("/users.aspx", browser.Post(browser.Get("createuser.aspx"), button: "CancelButton").Url.AbsolutePath);
	}

	[Fact]
	public void GroupsAddsAGroupButNotAnEmptyName()
	{
		var browser = site.SignedIn();
		var page = browser.Get("groups.aspx");
		Assert.Contains(">staff<", page.Html);
		var count = Groups().Count;
		// Posting with an empty GroupNameTextbox must add nothing, so the group count read from
		// the state file stays unchanged.
		page = browser.Post(page, "AddNewGroupBtn");
		Assert.Equal(count, Groups().Count);
		page = browser.Post(page, "AddNewGroupBtn", fields: new() { ["GroupNameTextbox"] = "auditors" });
		Assert.Contains(">auditors<", page.Html);
		Assert.Contains("auditors", Groups());
		Assert.Equal("/editgroup.aspx?GroupName=auditors", browser.Post(page, page.LinkTarget(">auditors<", "Edit Group")).Url.PathAndQuery);
		var undo = site.ChangeState(root => root.Element("groups").Add(new XElement("group", new XAttribute("Name", "R&D <2026>"))));
		try
		{
			Assert.Contains(">R&amp;D &lt;2026&gt;<", browser.Get("groups.aspx").Html);
		}
		finally
		{
			undo();
		}
	}

	[Fact]
	public void DeleteGroupRemovesTheGroup()
	{
		var browser = site.SignedIn();
		// Creates its own group rather than deleting staff, which other tests here expect to
		// exist.
		var page = browser.Post(browser.Get("groups.aspx"), "AddNewGroupBtn", fields: new() { ["GroupNameTextbox"] = "interns" });
		page = browser.Post(page, page.LinkTarget(">interns<", "Delete Group"));
		Assert.DoesNotContain(">interns<", page.Html);
		Assert.DoesNotContain("interns", Groups());
	}
}
