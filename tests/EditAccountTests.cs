/*
 * Tests the account and group edit pages through Browser, comparing what the pages show and save
 * with the fixture's XML state file, which is reloaded after each request. The field arrays use
 * the spec mini-language described above them. Value turns a stored element into what the form
 * would post, Shown reads what the page displays, and Changed derives a different valid value.
 * Together these let SaveChanged post a change to every field and check both the stored and the
 * reopened values. Nodes, Texts and Panel turn the folder tree and its side panel into strings.
 * Tests that edit the file directly undo the edit in finally.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace PelbeLix.Tests;

/// <summary>edituser.aspx (on alice; bob for the in-group rules) and what editgroup.aspx does differently (on uploaders).</summary>
[Collection("site")]
public class EditAccountTests
{
	/// <summary>
	/// Alice is the main account's edit page, Nightly the value posted to ScriptsDropdownlist to
	/// add a script, and NewRule the mask a newly added grid row starts with.
	/// </summary>
	const string Alice = "edituser.aspx?ProfileName=alice", Nightly = "{5C0B9E47-3A8F-4D26-8E73-F1B4C6A2D098}", NewRule = "new.domain.entry.edit.me";
	/// <summary>
	/// Tests in the "site" collection share this fixture and, under xUnit, run one at a time, since
	/// they read and change the same state file.
	/// </summary>
	readonly SiteFixture site;

	public EditAccountTests(SiteFixture site) => this.site = site;

	// control=stored attribute; none: the control's name less its type; "q/X": element q's X; "!X": the opposite; "X?a:b": a if X, else b
	static readonly string[] UserFields = ("LoginNameTextbox=Username EmailAddressTextbox MaxUsersTextbox=MaximumLogins IdleTimeoutTextbox "
		+ "MaxLoginsPerIPTextbox=MaxSameIPLogin DisableMsgTextbox=DisabledMessage PortTextbox=CustomListenPort UploadCapTextbox=MaxDownloadBandwidth "
		+ "DownloadCapTextbox=MaxUploadBandwidth RetryLimitTextbox=ConnectionLoginAttempts RetryIntervalTextbox=ConnectionRetryInterval "
		+ "TempBanIntervalTextbox=BanInterval UploadRatioTextbox=ratio/UploadRatio DownloadRatioTextbox=ratio/DownloadRatio RatioCreditsTextbox=ratio/Credits "
		+ "MaxQuotaTextbox=quota/MaximumQuota ExpireCalendarPopup=ExpiryDate ExpireDateCheckbox=UseExpireDate MaxLoginsPerIPCheckbox=EnableMaxSameLoginIPCheck "
		+ "AllowAnonymousCheckbox=AllowAnonymousAccess HideHiddenCheckbox=HideHiddenFilesFolders DisableAccountCheckbox=!EnableAccount BypassServerMaxCheckbox "
		+ "BlockFXPCheckbox OwnerCreateCheckbox CustomListenCheckbox=EnableCustomListen LimitBandwidthCheckbox=EnableBandwidthControl "
		+ "ShareBandwidthCheckbox=!ShareBandwidth BanIPCheckbox=HammerBan GlobalPermBanCheckbox AllowIdleCheckbox=AllowIdling IPRulesCheckbox=UseIPRules "
		+ "BlockUnlistedMasksCheckbox=BlockUnlistedIPMasks SiteAddUserCheckbox SiteDelUserCheckbox SiteChPassCheckbox=SiteChangePassword SiteDisableUserCheckbox "
		+ "SiteEnableUserCheckbox SiteUserInfoCheckbox SiteCloseCheckbox SiteOpenCheckbox SiteTimeCheckbox SiteWhoCheckbox SiteKickCheckbox "
		+ "EnableRatioCheckbox=ratio/Enable EnableQuotaCheckbox=quota/Enable ShowQuotaUpdatesCheckbox=quota/ShowQuotaUpdates HammerBanTypeDropdownlist=BanType "
		+ "AntiIdleDropdownlist=IdleType RatioUnitsDropdownlist=ratio/Type QuotaTypeDropdownlist=quota/Type ListenAddressDropDownlist=CustomListenAddress "
		+ "AuthDropDownList=OSAuthentication?OS_Authentication:Local_Authentication ImpersonateCheckbox=EnableImpersonation AuthServerTextbox=AuthenticationServer").Split(' ');
	/// <summary>
	/// Profile dropdowns are kept apart from UserFields: every one of them is disabled on the Alice
	/// page, and they are saved on the grouped account's page.
	/// </summary>
	static readonly string[] ProfileFields = ("FolderProfileDropdownList=FolderMode RatioProfileDropdownlist=RatioProperties "
		+ "QuotaPropertiesDropdownlist=QuotaProperties IPRulesProfileDropdownList=IPRulesProperties ScriptPropertiesDropdownlist=ScriptProperties").Split(' ');
	/// <summary>
	/// GroupNameTextbox=Name is the field whose change renames the group, e.g. uploaders to
	/// uploadersx through Changed's appended x.
	/// </summary>
	static readonly string[] GroupFields = ("GroupNameTextbox=Name VirtualFolderNameTextbox=SharedFolderName MaxUsersTextbox=MaximumLogins "
		+ "VirtualFolderConfigCheckBox=SeparateSharedFolder AutoCreateGroupAccountFoldersCheckBox=AutoCreateAccountFolders "
		+ "MaxUsersConfigDropDownList=ApplyMaxUsersToGroup?Apply_to_Group:Apply_to_Accounts").Split(' ');

	/// <summary>
	/// Loads the file anew on each call, so it sees what the last request saved.
	/// </summary>
	XElement Stored(string list, string name) => Stored(XDocument.Load(site.StatePath).Root, list, name);

	/// <summary>
	/// Matches Profilename, or Name when that attribute is absent; Single throws if none or several
	/// match.
	/// </summary>
	static XElement Stored(XElement root, string list, string name) => root.Element(list).Elements()
		.Single(e => (string)(e.Attribute("Profilename") ?? e.Attribute("Name")) == name);

	static string Id(string field) => field.Split('=')[0];

	static bool IsBox(string id) => id.EndsWith("checkbox", StringComparison.OrdinalIgnoreCase);

	// The stored value as the form posts it (a checkbox: "on" or null).
	static string Value(XElement account, string field)
	{
		// Without '=', the attribute is the id minus its Textbox/Checkbox suffix, e.g.
		// BypassServerMaxCheckbox reads BypassServerMax.
		var attr = field.Contains('=') ? field.Split('=')[1] : Regex.Replace(field, "(Textbox|Checkbox)$", "");
		var path = attr.TrimStart('!').Split('?')[0].Split('/');
		// ratio/UploadRatio reads attribute UploadRatio of child element ratio; a one-part path
		// falls back to the account's own attribute, and a missing value gives "".
		var value = (string)account.Element(path[0])?.Attribute(path[^1]) ?? (string)account.Attribute(path[0]) ?? "";
		if (field.Contains("Calendar"))
			return DateTime.Parse(value).ToString("yyyy-MM-dd");
		// == binds tighter than ^, so this is the stored flag flipped by a leading '!':
		// DisableAccountCheckbox=!EnableAccount with EnableAccount="true" gives false.
		bool on = value == "true" ^ attr.StartsWith('!');
		// A '?' spec picks one of two labels with underscores as spaces, e.g.
		// OSAuthentication="true" gives "OS Authentication"; otherwise text returns the raw value
		// and a box "on" or null, as Fields would post it.
		return attr.Contains('?') ? attr.Split('?')[1].Split(':')[on ? 0 : 1].Replace('_', ' ') : !IsBox(Id(field)) ? value : on ? "on" : null;
	}

	/// <summary>
	/// A box missing from the page reads as unticked, a list must have exactly one selected option,
	/// and any other control gives its value attribute or "".
	/// </summary>
	static string Shown(Page page, string id) => IsBox(id) ? (page.Tag(id) != null && page.Checked(id) ? "on" : null)
		: page.Html.Contains("<select name=\"" + id + "\"") ? page.Options(id, true).Single() : page.Tag(id).GetValueOrDefault("value", "");

	static string Changed(Page page, string id, string value)
	{
		// Empty unless the id is a select on the page, which sends text fields to the number or
		// suffix branch.
		var options = page.Options(id);
		// Boxes toggle, dates move one day, lists take the next option cyclically (of A,B,C, C
		// gives A, and a value not listed gives A since IndexOf is -1), numbers add one, other
		// text gets an x.
		return IsBox(id) ? (value == null ? "on" : null) : id.Contains("Calendar") ? DateTime.Parse(value).AddDays(1).ToString("yyyy-MM-dd")
			: options.Length > 0 ? options[(Array.IndexOf(options, value) + 1) % options.Length] : int.TryParse(value, out var n) ? (n + 1).ToString() : value + "x";
	}

	static void AssertShows(Page page, XElement account, string[] fields)
	{
		foreach (var f in fields)
			Assert.Equal((f, Value(account, f)), (f, Shown(page, Id(f))));
	}

	// Saves a change of every field; checks where Save goes, what was stored and what reopening shows.
	Page SaveChanged(Browser browser, Page page, string list, string name, string[] fields, string newName = null, string password = null)
	{
		// Each new value is derived from the stored one; Stored reloads the file for every field.
		var values = fields.ToDictionary(Id, f => Changed(page, Id(f), Value(Stored(list, name), f)));
		if (password != null)
			values["PasswordTextbox"] = password;
		// A successful Save leaves for the list page; a re-rendered edit page, e.g. with the
		// not-saved message, fails here.
		Assert.EndsWith("/" + list + ".aspx", browser.Post(page, "SaveButton", fields: values).Url.AbsolutePath);
		// newName is required when the change renames the record, as for the group name.
		var account = Stored(list, newName ?? name);
		foreach (var f in fields)
			Assert.Equal((f, values[Id(f)]), (f, Value(account, f)));
		// Reopens by the possibly new name and returns that page so callers can post from it.
		page = browser.Get((list == "users" ? "edituser.aspx?ProfileName=" : "editgroup.aspx?GroupName=") + (newName ?? name));
		AssertShows(page, account, fields);
		return page;
	}

	/// <summary>
	/// Tree links post FoldersTreeView with the node's dotted index as argument, e.g. 0.1.1; an
	/// optional &lt;b&gt; before the text is skipped.
	/// </summary>
	static List<(string Index, string Text)> Nodes(Page page) => Regex.Matches(page.Html,
		"__doPostBack\\(&#39;FoldersTreeView&#39;,&#39;([0-9.]+)&#39;\\)\"[^>]*>(?:<b>)?([^<]*)<").Select(m => (m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();

	/// <summary>
	/// Prefix match on the index, so "" lists the whole tree and "0.1" that node with everything
	/// below it.
	/// </summary>
	static string Texts(Page page, string under) => string.Join("|", Nodes(page).Where(n => n.Index.StartsWith(under)).Select(n => n.Text));

	// The folder panel: the add button shown, or path, alias ("-" hidden, [alias] disabled), ticked permissions ("-" hidden), "delete" if offered.
	static string Panel(Page page)
	{
		// With no path box, the panel is for the root or a Special/Merged group and is described
		// by which add buttons exist.
		if (page.Tag("FolderPathTextbox") == null)
			return string.Join(" ", new[] { "AddVirtualFolderBtn", "AddSpecialFolderBtn", "AddMergeFolderBtn" }.Where(b => page.Tag(b) != null));
		var alias = page.Tag("FolderAliasTextbox");
		var boxes = "ListFolder CreateSubFolder DeleteSubFolder DenyFolderAccess ReadFiles WriteFiles RenameFiles DeleteFiles ResumeFileTransfers PassDownFlags".Split(' ');
		// One letter per ticked box in the order of boxes, so all but DenyFolderAccess gives
		// LCKRWNDAP; a panel without permission boxes shows "-".
		return page.Tag("FolderPathTextbox")["value"] + " " + (alias == null ? "-" : alias.ContainsKey("disabled") ? "[" + alias["value"] + "]" : alias["value"]) + " "
			+ (page.Tag("ListFolderPermCheckbox") == null ? "-" : string.Concat(boxes.Select((b, i) => Shown(page, b + "PermCheckbox") == "on" ? "LCKXRWNDAP"[i].ToString() : "")))
			+ (page.Tag("DeleteFolderBtn") == null ? "" : " delete");
	}

	[Fact]
	public void EditUserShowsEveryStoredFieldAndSaveStoresThem()
	{
		var browser = site.SignedIn();
		var page = browser.Get(Alice);
		AssertShows(page, Stored("users", "alice"), UserFields);
		// Ticking these by postback enables the date and disabled-message fields, and the OS
		// choice enables the server and impersonate controls; Fields drops disabled inputs, so
		// without this SaveChanged could not change them.
		foreach (var box in new[] { "ExpireDateCheckbox", "DisableAccountCheckbox" })
			page = browser.Post(page, box, fields: new() { [box] = "on" });
		page = browser.Post(page, "AuthDropDownList", fields: new() { ["AuthDropDownList"] = "OS Authentication" });
		// The password goes with the changes and is checked as stored verbatim.
		SaveChanged(browser, page, "users", "alice", UserFields, password: "N3wPass1");
		Assert.Equal("N3wPass1", (string)Stored("users", "alice").Attribute("Password"));
	}

	[Fact]
	public void AutoPostBackEnablesTheControlsOfEachCheckbox()
	{
		var browser = site.SignedIn();
		var page = browser.Get(Alice);
		// Each rule is trigger:controls; a leading '!' means the controls are enabled while the
		// trigger is off.
		foreach (var rule in new[] { "AuthDropDownList:AuthServerTextbox,ImpersonateCheckbox", "ExpireDateCheckbox:ExpireCalendarPopup",
			"MaxLoginsPerIPCheckbox:MaxLoginsPerIPTextbox", "DisableAccountCheckbox:DisableMsgTextbox", "CustomListenCheckbox:ListenAddressDropDownlist,PortTextbox",
			"LimitBandwidthCheckbox:UploadCapTextbox,ShareBandwidthCheckbox", "BanIPCheckbox:RetryLimitTextbox",
			"!AllowIdleCheckbox:AntiIdleDropdownlist", "EnableRatioCheckbox:UploadRatioTextbox,RatioUnitsDropdownlist",
			"EnableQuotaCheckbox:MaxQuotaTextbox,ShowQuotaUpdatesCheckbox", "IPRulesCheckbox:BlockUnlistedMasksCheckbox,AddNewIPRuleButton,IPRulesDataGrid" })
		{
			var id = rule.Split(':')[0].TrimStart('!');
			// The trigger must carry a __doPostBack call in some attribute, so changing it posts
			// back at once.
			Assert.Contains("__doPostBack", string.Concat(page.Tag(id).Values));
			// Two rounds check both states and toggle the trigger back to where it started.
			for (int i = 0; i < 2; i++)
			{
				// For the authentication list, OS Authentication counts as on; each box posts null
				// to untick.
				bool on = Shown(page, id) is "on" or "OS Authentication";
				foreach (var control in rule.Split(':')[1].Split(','))
					Assert.Equal((control, on ^ rule.StartsWith('!')), (control, !page.Disabled(control)));
				page = browser.Post(page, id, fields: new() { [id] = IsBox(id) ? (on ? null : "on") : (on ? "Local Authentication" : "OS Authentication") });
			}
		}
	}

	[Fact]
	public void AUserInAGroupHasTheGroupsSettingsDisabledAndSavesTheProfileDropDowns()
	{
		var browser = site.SignedIn();
		var alice = browser.Get(Alice);
		Assert.All(ProfileFields, f => Assert.True(alice.Disabled(Id(f))));
		var page = browser.Get("edituser.aspx?ProfileName=bob");
		Assert.Contains("Editing account: [ bob ] in group: [ staff ]", page.Text);
		// The group name with &, < and > must reach the page HTML-encoded; the callback
		// ChangeState returns runs in finally so the name is restored even if the assert fails.
		var undo = site.ChangeState(root => Stored(root, "users", "bob").SetAttributeValue("GroupName", "R&D <2026>"));
		try
		{
			Assert.Contains(">R&amp;D &lt;2026&gt;<", browser.Get("edituser.aspx?ProfileName=bob").Html);
		}
		finally
		{
			undo();
		}
		// Posts from the page loaded before the rename, with the ratio box ticked.
		page = browser.Post(page, "EnableRatioCheckbox", fields: new() { ["EnableRatioCheckbox"] = "on" });
		// Settings that belong to the group are disabled on the grouped account's page.
		foreach (var id in new[] { "MaxUsersTextbox", "AllowAnonymousCheckbox", "PortTextbox", "BanIPCheckbox", "SiteKickCheckbox" })
			Assert.True(page.Disabled(id), id);
		SaveChanged(browser, page, "users", "bob", ProfileFields);
	}

	[Fact]
	public void IPRulesGridAddsEditsUpdatesCancelsAndDeletes()
	{
		var browser = site.SignedIn();
		// Ticking IP rules first enables the grid and its add button.
		var page = browser.Post(browser.Get(Alice), "IPRulesCheckbox", fields: new() { ["IPRulesCheckbox"] = "on" });
		// Counted now to show at the end that grid edits alone are never stored.
		var stored = Stored("users", "alice").Elements("iprule").Count();
		page = browser.Post(page, button: "AddNewIPRuleButton");
		Assert.Contains(NewRule + " Allow False Edit", page.Text);
		// Edit puts the row in edit mode, which brings its Update and Cancel links.
		page = browser.Post(page, page.LinkTarget(NewRule, "Edit"));
		var update = page.LinkTarget(NewRule, "Update");
		// Dropping the last five characters of the Update target leaves the row's control-name
		// prefix; the edit controls are that prefix plus ctl00, ctl01 and ctl02, for the three
		// columns checked below.
		var row = update[..^5];
		page = browser.Post(page, update, fields: new() { [row + "ctl00"] = "10.9.8.*", [row + "ctl01"] = "Deny", [row + "ctl02"] = "True" });
		Assert.Contains("10.9.8.* Deny True Edit", page.Text);
		page = browser.Post(page, page.LinkTarget("10.9.8.*", "Edit"));
		// Cancel is posted with a changed mask, which must be discarded.
		page = browser.Post(page, page.LinkTarget("10.9.8.*", "Cancel"), fields: new() { [page.LinkTarget("10.9.8.*", "Update")[..^5] + "ctl00"] = "10.1.1.1" });
		Assert.Contains("10.9.8.* Deny True Edit", page.Text);
		Assert.DoesNotContain("10.1.1.1", page.Html);
		page = browser.Post(page, page.LinkTarget("10.9.8.*", "Delete"));
		Assert.DoesNotContain("10.9.8.*", page.Html);
		// CancelButton returns to the users list without saving, so the stored count is unchanged.
		Assert.EndsWith("/users.aspx", browser.Post(page, "CancelButton").Url.AbsolutePath);
		Assert.Equal(stored, Stored("users", "alice").Elements("iprule").Count());
	}

	[Fact]
	public void ScriptsAddAManualStartScriptAndDeleteOne()
	{
		var browser = site.SignedIn();
		var page = browser.Get(Alice);
		Assert.DoesNotContain("Welcome banner", page.Text);
		// The add button is posted as the clicked submit, with Nightly chosen in the dropdown.
		page = browser.Post(page, button: "AddScriptButton", fields: new() { ["ScriptsDropdownlist"] = Nightly });
		Assert.Contains("Upload virus scan Delete Nightly cleanup Delete", page.Text);
		page = browser.Post(page, page.LinkTarget("Upload virus scan", "Delete"));
		Assert.Contains("Script Name Nightly cleanup Delete", page.Text);
	}

	[Fact]
	public void FolderTreeNodesShowTheirKindOfPanel()
	{
		var browser = site.SignedIn();
		// Node texts come in index order, each folder followed by its Special Folders and Merged
		// Folders groups; each node is then selected on the page the previous selection returned,
		// and Panel describes the result.
		var page = browser.Get(Alice);
		Assert.StartsWith(@"FTP ROOT|/|Special Folders|C:\FTP\Users\alice\private|Merged Folders|D:\Archive\alice|/pub|Special Folders|D:\Shared\Public\iso|Merged Folders|E:\Mirror\pub|/incoming|Special Folders|Merged Folders",
			Texts(page, ""));
		// the last: after a merged folder, a virtual one shows its permissions again
		foreach (var (node, panel) in new[] { ("0", "AddVirtualFolderBtn"), ("0.0.0", "AddSpecialFolderBtn"), ("0.1.1", "AddMergeFolderBtn"),
			("0.0", @"C:\FTP\Users\alice [/] LCKRWNDAP"), ("0.0.0.0", @"C:\FTP\Users\alice\private - X delete"), ("0.0.1.0", @"D:\Archive\alice - - delete"),
			("0.1", @"D:\Shared\Public /pub LRP delete") })
			Assert.Equal((node, panel), (node, Panel(page = browser.Post(page, "FoldersTreeView", node))));
	}

	[Fact]
	public void FolderUpdateAddDeleteAndSaveKeepThemWithRulesAndScripts()
	{
		var browser = site.SignedIn();
		var page = browser.Get(Alice);
		// Selects a node, then posts the button; Add buttons go as a plain submit with an empty
		// event target, Update and Delete also as the event target.
		void Select(string node, string button, Dictionary<string, string> fields = null) => page = browser.Post(
			browser.Post(page, "FoldersTreeView", node), button.StartsWith("Add") ? "" : button, fields: fields, button: button);
		Select("0", "AddVirtualFolderBtn");
		// The last match is taken, so an earlier New Folder node is not picked.
		var v = Nodes(page).Last(n => n.Text == "New Folder").Index;
		// The defaults a new virtual folder shows.
		Assert.Equal(@"C:\FTPRoot\New New Folder LR delete", Panel(page = browser.Post(page, "FoldersTreeView", v)));
		// Null unticks Read, so only List and Write remain: LW.
		Select(v, "UpdateFolderBtn", new() { ["FolderPathTextbox"] = @"E:\Extra", ["FolderAliasTextbox"] = "/extra", ["WriteFilesPermCheckbox"] = "on", ["ReadFilesPermCheckbox"] = null });
		Assert.Equal(@"E:\Extra /extra LW delete", Panel(page = browser.Post(page, "FoldersTreeView", v)));
		// v.0 and v.1 are the new folder's Special and Merged groups.
		Select(v + ".0", "AddSpecialFolderBtn");
		Select(v + ".1", "AddMergeFolderBtn");
		Assert.Equal(@"/extra|Special Folders|C:\FTPRoot\New|Merged Folders|C:\FTPRoot\New", Texts(page, v));
		Select(v + ".1.0", "UpdateFolderBtn", new() { ["FolderPathTextbox"] = @"E:\Merge" });
		Select(v + ".0.0", "DeleteFolderBtn");
		Assert.Equal(@"/extra|Special Folders|Merged Folders|E:\Merge", Texts(page, v));
		page = browser.Post(page, "IPRulesCheckbox", fields: new() { ["IPRulesCheckbox"] = "on" });
		// A rule and a script are added in the same session, so the Save below must keep them
		// along with the folder changes.
		page = browser.Post(browser.Post(page, button: "AddNewIPRuleButton"), button: "AddScriptButton", fields: new() { ["ScriptsDropdownlist"] = Nightly });
		browser.Post(page, "SaveButton");
		var alice = Stored("users", "alice");
		var folder = alice.Elements("folder").Single(f => (string)f.Attribute("Alias") == "/extra");
		Assert.Equal(@"E:\Extra LW E:\Merge", folder.Attribute("PathName").Value + " " + folder.Attribute("Perms").Value + " " + folder.Element("merge").Attribute("Path").Value);
		// No stored folder points at this one as parent, so the deleted special folder was not
		// saved.
		Assert.DoesNotContain(alice.Elements("folder"), f => (string)f.Attribute("ParentID") == folder.Attribute("FolderID").Value);
		Assert.Single(alice.Elements("iprule"), r => (string)r.Attribute("HostIPMask") == NewRule);
		Assert.Single(alice.Elements("script"), s => (string)s.Attribute("GUID") == Nightly);
	}

	[Fact]
	public void EditGroupSavesItsOwnFieldsAndGoesBackToGroups()
	{
		var browser = site.SignedIn();
		var page = browser.Get("editgroup.aspx?GroupName=uploaders");
		Assert.Contains("Editing group: [ uploaders ]", page.Text);
		AssertShows(page, Stored("groups", "uploaders"), GroupFields);
		// Renames to uploadersx, then saves the name back; the groups page that Save returns must
		// list uploaders.
		page = SaveChanged(browser, page, "groups", "uploaders", GroupFields, "uploadersx");
		Assert.Contains(">uploaders<", browser.Post(page, "SaveButton", fields: new() { ["GroupNameTextbox"] = "uploaders" }).Html);
		// Cancel on another group also returns to the groups list.
		Assert.EndsWith("/groups.aspx", browser.Post(browser.Get("editgroup.aspx?GroupName=staff"), "CancelButton").Url.AbsolutePath);
	}

	[Fact]
	public void EditPagesOpenAnAccountWithoutARootFolder()
	{
		var browser = site.SignedIn();
		// Strips every folder element from a third user and from a group; the undo runs in
		// finally.
		var undo = site.ChangeState(root =>
		{
			Stored(root, "users", "carol").Elements("folder").Remove();
			Stored(root, "groups", "uploaders").Elements("folder").Remove();
		});
		try
		{
			// With no folders, the user tree shows only the root node.
			Assert.Equal("FTP ROOT", Texts(browser.Get("edituser.aspx?ProfileName=carol"), ""));
			Assert.Contains("Editing group: [ uploaders ]", browser.Get("editgroup.aspx?GroupName=uploaders").Text);
		}
		finally
		{
			undo();
		}
	}

	[Fact]
	public void SaveKeepsTheAccountWhenANumberFieldIsNotANumber()
	{
		var browser = site.SignedIn();
		foreach (var (path, list, name) in new[] { (Alice, "users", "alice"), ("editgroup.aspx?GroupName=uploaders", "groups", "uploaders") })
		{
			var before = Stored(list, name).ToString();
			// An empty MaxUsersTextbox is not a whole number, so the stored element must match its
			// earlier text exactly.
			var page = browser.Post(browser.Get(path), "SaveButton", fields: new() { ["MaxUsersTextbox"] = "" });
			Assert.Contains("Not saved: the number fields need whole numbers", page.Text);
			Assert.Equal(before, Stored(list, name).ToString());
			// The re-rendered page is posted again with a number, and this Save does leave for the
			// list page.
			Assert.EndsWith(list + ".aspx", browser.Post(page, "SaveButton", fields: new() { ["MaxUsersTextbox"] = "4" }).Url.AbsolutePath);
			Assert.Equal("4", (string)Stored(list, name).Attribute("MaximumLogins"));
		}
	}
}
