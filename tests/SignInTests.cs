/*
 * Covers the login page, the redirect of admin pages to it without a session, logout, and stopping
 * and starting the service from the home page. Each test uses its own browser, either new and
 * signed out or signed in by the fixture with the admin credentials.
 */
using Xunit;

namespace PelbeLix.Tests;

/// <summary>Signing in and out, the sign-in check of the admin pages, and the home page's service control.</summary>
[Collection("site")]
public class SignInTests
{
	readonly SiteFixture site;

	public SignInTests(SiteFixture site) => this.site = site;

	[Fact]
	public void GoodCredentialsReachTheHomePageWithMenuAndServiceState()
	{
		var page = site.SignedIn().Get("default.aspx");
		Assert.Contains("href=\"serverconfig.aspx\"", page.Html);
		Assert.Contains("The FTP Service Service is currently", page.Text);
	}

	[Fact]
	public void WrongPasswordShowsLoginFailed()
	{
		// A new browser carries no session, so nothing from other tests can sign it in.
		var browser = new Browser(site.BaseUrl);
		var page = browser.Get("login.aspx");
		// A second __EVENTTARGET field would make a browser post both, and Login would never run.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(page.Html, "name=\"__EVENTTARGET\""));
		page = browser.Post(page, "LoginButton", fields: new() { ["UserNameField"] = "admin", ["PasswordField"] = "wrong" });
		// After a failed login the browser stays on the login page. An admin page still redirects
		// there, so no session was created.
		Assert.EndsWith("/login.aspx", page.Url.AbsolutePath);
		Assert.Contains("Login failed", page.Text);
		Assert.EndsWith("/login.aspx", browser.Get("users.aspx").Url.AbsolutePath);
	}

	[Fact]
	public void EmptyFieldsAreFlaggedByTheValidators()
	{
		var browser = new Browser(site.BaseUrl);
		var page = browser.Get("login.aspx");
		// Posting with no fields lets both required-field validators report at once.
		page = browser.Post(page, "LoginButton");
		Assert.Contains("Please enter a user name", page.Text);
		Assert.Contains("Please enter a password", page.Text);
	}

	[Theory]
	[InlineData("default.aspx")]
	[InlineData("users.aspx")]
	[InlineData("serverconfig.aspx")]
	[InlineData("serverstats.aspx")]
	public void AdminPageWhileSignedOutGoesToLogin(string path)
	{
		// Each listed page is fetched without signing in and must end on the login page.
		Assert.EndsWith("/login.aspx", new Browser(site.BaseUrl).Get(path).Url.AbsolutePath);
	}

	[Fact]
	public void LogoutSignsOut()
	{
		var browser = site.SignedIn();
		// Logout lands on the login page. The same browser is then sent there again from the home
		// page, so the session has ended.
		Assert.EndsWith("/login.aspx", browser.Get("logout.aspx").Url.AbsolutePath);
		Assert.EndsWith("/login.aspx", browser.Get("default.aspx").Url.AbsolutePath);
	}

	[Fact]
	public void StopAndStartChangeTheServiceState()
	{
		var browser = site.SignedIn();
		var page = browser.Get("default.aspx");
		Assert.Contains("currently running", page.Text);
		page = browser.Post(page, "StopServiceBtn");
		Assert.Contains("currently stopped", page.Text);
		// Once the service is stopped, the home page leaves the Stop button out of its HTML rather
		// than disabling it. The test starts the service again so the shared site is left running.
		Assert.DoesNotContain("StopServiceBtn", page.Html);
		page = browser.Post(page, "StartServiceBtn");
		Assert.Contains("currently running", page.Text);
	}
}
