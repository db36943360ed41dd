/*
 * Drives the server status, connected clients, client log, ban list and server log pages through a
 * signed-in browser from the shared site fixture, and checks their text against the sample state
 * file. Tests that need other data edit that file with ChangeState and run the returned undo in a
 * finally block, so later tests in the collection find the sample state again. Expected values
 * come from the sample state, except the connected-user count, which is read from the state file
 * itself.
 */
using System.Xml.Linq;
using Xunit;

namespace PelbeLix.Tests;

/// <summary>ServerStatusLabel.aspx, clients.aspx, clientlogs.aspx, serverbans.aspx and serverlogs.aspx.</summary>
[Collection("site")]
public class ServerPagesTests
{
	/// <summary>
	/// This fixture is shared by the whole site collection, so the running site and its state file
	/// outlive each test and every change must be undone.
	/// </summary>
	readonly SiteFixture site;

	public ServerPagesTests(SiteFixture site) => this.site = site;

	[Fact]
	public void StatusShowsTheServersState()
	{
		// Counting the client elements keeps the expected Connected Users row in step with
		// whatever the state file holds.
		var clients = XDocument.Load(site.StatePath).Descendants("client").Count();
		var text = site.SignedIn().Get("ServerStatusLabel.aspx").Text;
		foreach (var row in new[] { "Server State Online", "Site State Open", "Server Name Pelbe FTP", "Version String BMFTP Server 3.2.0",
			"TimeZone W. Europe Standard Time", "Connected Users " + clients, "Data Downloaded 5.10 GB", "Data Uploaded 717.00 MB",
			"Files Downloaded 1843", "Files Uploaded 312", "Current Download Bandwidth 845.30 KB/s", "Peak Download Bandwidth 4.11 MB/s" })
			Assert.Contains(row, text);
		// Uptime changes while the site runs, so only its shape is checked: an optional day count,
		// then hours, minutes and seconds.
		Assert.Matches(@"Uptime (\d+\.)?\d\d:\d\d:\d\d", text);
	}

	[Fact]
	public void RefreshReloadsTheStatusWithSizesInTheLargestUnitAboveThem()
	{
		var browser = site.SignedIn();
		var page = browser.Get("ServerStatusLabel.aspx");
		// Sizes are stored in KB. 1024 KB is exactly 1 MB yet must show as 1,024.00 KB, while
		// 1048577 KB, one above 1 GB, shows as 1.00 GB and 1025 KB/s as 1.00 MB/s, so a size moves
		// to a unit only once it is above it.
		var undo = site.ChangeState(root =>
		{
			root.Element("server").SetAttributeValue("KBDownloaded", 1024);
			root.Element("server").SetAttributeValue("KBUploaded", 1048577);
			root.Element("server").SetAttributeValue("UploadBandwidth", 1025);
		});
		try
		{
			// The page is posted rather than fetched again, so the refresh button's postback is
			// what must reread the changed state.
			var text = browser.Post(page, button: "RefreshButton").Text;
			Assert.Contains("Data Downloaded 1,024.00 KB", text);
			Assert.Contains("Data Uploaded 1.00 GB", text);
			Assert.Contains("Current Upload Bandwidth 1.00 MB/s", text);
		}
		finally
		{
			undo();
		}
	}

	[Fact]
	public void StatusButtonsTakeTheServerAndSiteOnAndOfflineWhereTheRulesAllow()
	{
		var browser = site.SignedIn();
		var page = browser.Get("ServerStatusLabel.aspx");
		// The server starts online, so its Online button starts disabled.
		Assert.True(page.Disabled("OnlineBtn"));
		page = browser.Post(page, button: "SiteCloseBtn");
		Assert.Contains("Site State Closed", page.Text);
		page = browser.Post(page, button: "SiteOpenBtn");
		Assert.Contains("Site State Open", page.Text);
		// While the server is offline the Offline button and both site buttons are disabled, and
		// only Online can be used.
		page = browser.Post(page, button: "OfflineBtn");
		Assert.Contains("Server State Offline", page.Text);
		Assert.False(page.Disabled("OnlineBtn"));
		Assert.True(page.Disabled("OfflineBtn") && page.Disabled("SiteOpenBtn") && page.Disabled("SiteCloseBtn"));
		page = browser.Post(page, button: "OnlineBtn");
		Assert.Contains("Server State Online", page.Text);
		Assert.True(page.Disabled("OnlineBtn"));
		// When the service is stopped from the home page, the server shows offline but Online
		// stays disabled. The service is started again at the end for the tests that follow.
		browser.Post(browser.Get("default.aspx"), "StopServiceBtn");
		page = browser.Get("ServerStatusLabel.aspx");
		Assert.Contains("Server State Offline", page.Text);
		Assert.True(page.Disabled("OnlineBtn"));
		browser.Post(browser.Get("default.aspx"), "StartServiceBtn");
	}

	[Fact]
	public void ClientsListsTheConnectedClientsAndKickUserDisconnectsOne()
	{
		var browser = site.SignedIn();
		var page = browser.Get("clients.aspx");
		Assert.Contains("3 alice 192.168.1.23", page.Text);
		Assert.Contains("1204.5 / 88342.25 3 / 17 Downloading /pub/iso/netinst.iso /pub/iso", page.Text);
		// A folder name with angle brackets checks that the client list HTML-encodes state text.
		// Posting Button1 must make the page reread the state.
		var undo = site.ChangeState(root => root.Descendants("client").First().SetAttributeValue("CurrentFolder", "/pub/<new>"));
		try
		{
			Assert.Contains(">/pub/&lt;new&gt;<", browser.Post(page, button: "Button1").Html);
		}
		finally
		{
			undo();
		}
		// The Kick User link on the row with that IP is posted. Afterwards the client must be gone
		// both from the page and from the state file, where its ClientID is 12.
		page = browser.Post(page, page.LinkTarget(">203.0.113.50<", "Kick User"));
		Assert.DoesNotContain("203.0.113.50", page.Text);
		Assert.DoesNotContain(XDocument.Load(site.StatePath).Descendants("client"), c => (string)c.Attribute("ClientID") == "12");
	}

	[Fact]
	public void ViewLogsShowsTheClientsHistoriesAndLog()
	{
		var browser = site.SignedIn();
		var page = browser.Get("clients.aspx");
		page = browser.Post(page, page.LinkTarget(">192.168.1.23<", "View Logs"));
		// View Logs leads to the client log page, keyed by ClientID in the query string.
		Assert.Equal("/clientlogs.aspx?ClientID=3", page.Url.PathAndQuery);
		Assert.Contains("Client Logs: 3", page.Text);
		Assert.Contains("2026-12-13 08:06:02 /pub/tools/putty.zip (3120 KB)", page.Text);
		Assert.Contains("2026-12-13 08:09:20 /incoming/notes.docx (1180 KB)", page.Text);
		Assert.Contains("[08:02:13] 230 User alice logged in", page.Text);
		// Log lines are written with non-breaking spaces, so this check reads the raw HTML rather
		// than the text.
		Assert.Contains("[08:02:12]&nbsp;USER&nbsp;alice", page.Html);
		// The new download and log entries hold angle brackets, so they check that a plain GET
		// reloads both lists and HTML-encodes them.
		var undo = site.ChangeState(root => root.Descendants("client").First().Add(new XElement("download", "/pub/<new>.txt"), new XElement("log", "MKD <new>")));
		try
		{
			page = browser.Get(page.Url.PathAndQuery);
			Assert.Contains(">/pub/&lt;new&gt;.txt<", page.Html);
			Assert.Contains(">MKD&nbsp;&lt;new&gt;<", page.Html);
		}
		finally
		{
			undo();
		}
	}

	[Fact]
	public void BansListsTheBannedAddressesRefreshesAndDeleteLiftsABan()
	{
		var browser = site.SignedIn();
		var page = browser.Get("serverbans.aspx");
		Assert.Contains(">198.51.100.23<", page.Html);
		// The added ban is looked for after a refresh postback. Delete must then remove it from
		// the page and from the state file, while the sample ban stays.
		var undo = site.ChangeState(root => root.Element("bans").Add(new XElement("ban", new XAttribute("IP", "192.0.2.200"))));
		try
		{
			page = browser.Post(page, button: "RefreshButton");
			Assert.Contains(">192.0.2.200<", page.Html);
			page = browser.Post(page, page.LinkTarget(">192.0.2.200<", "Delete"));
			Assert.DoesNotContain("192.0.2.200", page.Html);
			Assert.Contains(">198.51.100.23<", page.Html);
			Assert.DoesNotContain("192.0.2.200", File.ReadAllText(site.StatePath));
		}
		finally
		{
			undo();
		}
	}

	[Fact]
	public void ServerLogsShowsTheLogAndRefreshReloadsIt()
	{
		var browser = site.SignedIn();
		var page = browser.Get("serverlogs.aspx");
		Assert.Contains("2026-12-11 14:22:09 198.51.100.23 banned: hammering (6 connections in 3 s)", page.Text);
		var undo = site.ChangeState(root => root.Element("logs").Add(new XElement("log", "2026-12-13 12:00:00 Server settings reloaded")));
		try
		{
			page = browser.Post(page, button: "Button1");
			Assert.Contains("2026-12-13 12:00:00 Server settings reloaded", page.Text);
			// A single Service started match shows that the refresh replaced the log list instead
			// of adding a second copy.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(page.Html, "Service started"));
		}
		finally
		{
			undo();
		}
	}
}
