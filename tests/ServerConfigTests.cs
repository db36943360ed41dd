/*
 * Tests the server settings page. Open signs a fresh Browser in for each page, and Settings
 * rereads the settings element from the state file, so each check sees the last Save. Save posts
 * one Save in a new session with field overrides. Tests that save settings finish by saving the
 * earlier values back, because the other tests in the site collection read the same file.
 * EditNames finds a grid's edit-mode controls by name prefix, for the grid tests.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace PelbeLix.Tests;

/// <summary>serverconfig.aspx: settings, Save, enable rules, interfaces, the three grids and the certificates.</summary>
[Collection("site")]
public class ServerConfigTests
{
	readonly SiteFixture site;

	public ServerConfigTests(SiteFixture site) => this.site = site;

	/// <summary>
	/// A new Browser per call is a new session, so nothing posted earlier in the test carries over.
	/// </summary>
	Page Open(out Browser browser)
	{
		browser = site.SignedIn();
		return browser.Get("serverconfig.aspx");
	}

	XElement Settings() => XDocument.Load(site.StatePath).Root.Element("settings");

	// Saves the page, on a new session, with these fields changed (null unticks a box).
	void Save(Dictionary<string, string> fields)
	{
		var page = Open(out var browser);
		browser.Post(page, "SaveButton", fields: fields);
	}

	/// <summary>
	/// Names of input or select elements named grid$..., i.e. the controls of a grid row in edit
	/// mode; after Cancel there are none.
	/// </summary>
	static string[] EditNames(Page page, string grid, string tag) =>
		Regex.Matches(page.Html, "<" + tag + " [^>]*name=\"(" + grid + "\\$[^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

	[Fact]
	public void ShowsEverySetting()
	{
		var page = Open(out _);
		Assert.Equal("Pelbe FTP", page.Tag("ServerNameTextbox")["value"]);
		Assert.Equal("50100", page.Tag("DataPortRangeMaxTextbox")["value"]);
		Assert.Equal("203.0.113.25", page.Tag("PassiveHostIPTextbox")["value"]);
		Assert.True(page.Checked("CaseSensitivePasswordsCheckbox"));
		Assert.False(page.Checked("ShowFileOwnershipCheckbox"));
		Assert.Equal("1", page.Options("PasswordFormatDropdownlist", true).Single());
		Assert.Equal("1", page.Options("SSLSecurityDropdownlist", true).Single());
		Assert.Equal("2", page.Options("SSLVerificationDropdownlist", true).Single());
		// Each restriction row shows its mask and then its type.
		Assert.Contains("*.badhost.net Deny", page.Text);
		// Each exclusion type shows its own text.
		foreach (var row in new[] { "192.168.1.* Bandwidth Caps", "10.0.0.* FXP Client", "203.0.113.7 FXP Server", "127.0.0.1 Retry Ban", "192.168.1.20 Hammer Ban" })
			Assert.Contains(row, page.Text);
		// Script rows show name, path, start type and enabled state.
		Assert.Contains("Welcome banner C:\\FTP\\Scripts\\welcome.vbs Automatic True", page.Text);
		Assert.Contains("Nightly cleanup C:\\FTP\\Scripts\\cleanup.vbs Manual False", page.Text);
	}

	[Fact]
	public void SaveStoresTheSettings()
	{
		// Changes four settings; null unticks a box.
		Save(new() { ["StatusUpdateResolutionTextbox"] = "1500", ["ShowFileOwnershipCheckbox"] = "on", ["CaseSensitivePasswordsCheckbox"] = null, ["DataConnectionTypeDropDownlist"] = "2" });
		var page = Open(out _);
		Assert.Equal("1500", page.Tag("StatusUpdateResolutionTextbox")["value"]);
		Assert.True(page.Checked("ShowFileOwnershipCheckbox"));
		Assert.False(page.Checked("CaseSensitivePasswordsCheckbox"));
		Assert.Equal("2", page.Options("DataConnectionTypeDropDownlist", true).Single());
		var stored = Settings();
		Assert.Equal("1500", (string)stored.Attribute("StatusUpdateResolution"));
		Assert.Equal("false", (string)stored.Attribute("UseCaseSensitivePasswords"));
		// Disabled fields keep their stored values.
		Assert.Equal("512", (string)stored.Attribute("UploadBandwidthCap"));
		// Saves back the values ShowsEverySetting expects.
		Save(new() { ["StatusUpdateResolutionTextbox"] = "1000", ["ShowFileOwnershipCheckbox"] = null, ["CaseSensitivePasswordsCheckbox"] = "on", ["DataConnectionTypeDropDownlist"] = "0" });
	}

	[Fact]
	public void SaveKeepsTheSettingsWhenANumberFieldIsNotANumber()
	{
		var before = Settings().ToString();
		var page = Open(out var browser);
		// The server name changes too, so an unchanged file shows that nothing was partly saved.
		page = browser.Post(page, "SaveButton", fields: new() { ["ServerNameTextbox"] = "Other FTP", ["StatusUpdateResolutionTextbox"] = "" });
		Assert.Contains("Not saved: the number fields need whole numbers", page.Text);
		Assert.Equal(before, Settings().ToString());
	}

	[Fact]
	public void EachCheckboxEnablesItsFieldsAtOnce()
	{
		var page = Open(out var browser);
		foreach (var rule in new[] { "DefaultListenPort:DefaultListenPortTextbox", "ServerLoginLimit:ServerLoginLimitTextbox",
			"BanIP:BanRetryLimitTextbox BanRetryIntervalTextbox", "BanLoginFailures:BanLoginFailuresCountTextbox", "UseUploadCap:UploadCapTextbox",
			"UseDownloadCap:DownloadCapTextbox", "PassiveHostIP:PassiveHostIPTextbox", "DataPortRange:DataPortRangeMinTextbox DataPortRangeMaxTextbox",
			"UseDefaultInterface:InterfacesCheckboxList", "RestrictedAccess:AddNewButton BlockUnlistedDomainsCheckbox DomainsDataGrid",
			"HostIPExclusions:ExclusionsDatagrid AddNewExclusionButton", "ScriptingSubsystem:ScriptsDatagrid" })
		{
			// The rule prefix plus Checkbox names the box; the ids after the colon are its fields.
			var box = rule.Split(':')[0] + "Checkbox";
			// Toggles from what the page shows, so the check holds from either start; the page
			// carries into the next rule, with nothing saved.
			bool tick = !page.Checked(box);
			page = browser.Post(page, box, fields: new() { [box] = tick ? "on" : null });
			// The default interface is the one setting whose tick disables its field.
			bool disabled = box == "UseDefaultInterfaceCheckbox" ? tick : !tick;
			foreach (var field in rule.Split(':')[1].Split(' '))
				Assert.True(disabled == page.Disabled(field), box + " " + field);
		}
	}

	[Fact]
	public void IssuerListIsEnabledOnlyForVerificationTwo()
	{
		var page = Open(out var browser);
		// Verification 2, as stored, leaves the issuer list enabled; 1 disables it and its label.
		Assert.False(page.Disabled("IssuerCertDropdownlist"));
		page = browser.Post(page, "SSLVerificationDropdownlist", fields: new() { ["SSLVerificationDropdownlist"] = "1" });
		Assert.True(page.Disabled("IssuerCertDropdownlist"));
		Assert.True(page.Disabled("IssuerCertLabel"));
		page = browser.Post(page, "SSLVerificationDropdownlist", fields: new() { ["SSLVerificationDropdownlist"] = "2" });
		Assert.False(page.Disabled("IssuerCertDropdownlist"));
	}

	[Fact]
	public void InterfacesListTicksTheEnabledOnesAndSaveKeepsChanges()
	{
		var page = Open(out _);
		// CheckBoxList items are read by id with an underscore and posted by name with a dollar
		// sign.
		Assert.True(page.Checked("InterfacesCheckboxList_1"));
		Assert.False(page.Checked("InterfacesCheckboxList_2"));
		Save(new() { ["InterfacesCheckboxList$1"] = null, ["InterfacesCheckboxList$2"] = "on" });
		page = Open(out _);
		Assert.False(page.Checked("InterfacesCheckboxList_1"));
		Assert.True(page.Checked("InterfacesCheckboxList_2"));
		// The stored interface element of the newly ticked item is now enabled.
		Assert.Equal("true", (string)Settings().Elements("interface").Single(i => (string)i.Attribute("IP") == "10.0.0.4").Attribute("Enabled"));
		// Saves the original ticks back.
		Save(new() { ["InterfacesCheckboxList$1"] = "on", ["InterfacesCheckboxList$2"] = null });
	}

	[Fact]
	public void AnEnablingPostbackReloadsTheInterfaceTicksFromTheSession()
	{
		var page = Open(out var browser);
		// Unticking the first interface along with the upload-cap postback does not stick: the
		// list comes back ticked from the session.
		page = browser.Post(page, "UseUploadCapCheckbox", fields: new() { ["UseUploadCapCheckbox"] = "on", ["InterfacesCheckboxList$0"] = null });
		Assert.True(page.Checked("InterfacesCheckboxList_0"));
	}

	[Theory]
	[InlineData("DomainsDataGrid", "AddNewButton", "Deny", "Allow", "restriction", "0")]
	[InlineData("ExclusionsDatagrid", "AddNewExclusionButton", "Bandwidth Caps", "Hammer Ban", "exclusion", "4")]
	public void GridAddsEditsUpdatesCancelsAndDeletes(string grid, string add, string newType, string type, string tag, string stored)
	{
		var page = Open(out var browser);
		// The add button is a submit, posted with an empty event target.
		page = browser.Post(page, button: add);
		// A new row shows a fixed mask and the grid's default type.
		Assert.Contains("new.domain.entry.edit.me " + newType, page.Text);
		page = browser.Post(page, page.LinkTarget("new.domain.entry.edit.me", "Edit"));
		page = browser.Post(page, page.LinkTarget("new.domain.entry.edit.me", "Cancel"));
		// After Cancel, no grid$ edit controls remain.
		Assert.Empty(EditNames(page, grid, "input"));
		page = browser.Post(page, page.LinkTarget("new.domain.entry.edit.me", "Edit"));
		// The edit row's first input takes the mask and its first select the type.
		page = browser.Post(page, page.LinkTarget("new.domain.entry.edit.me", "Update"),
			fields: new() { [EditNames(page, grid, "input")[0]] = "*.partner.example", [EditNames(page, grid, "select")[0]] = type });
		Assert.Contains("*.partner.example " + type, page.Text);
		page = browser.Post(page, "SaveButton");
		// Save stores the type as the stored code, e.g. Hammer Ban in the exclusions grid as "4".
		Assert.Equal(stored, (string)Settings().Elements(tag).Single(e => (string)e.Attribute("HostIPMask") == "*.partner.example").Attribute("Type"));
		page = browser.Post(page, page.LinkTarget("*.partner.example", "Delete"));
		Assert.DoesNotContain("*.partner.example", page.Text);
		// Deleting and saving again leaves the file without the row.
		browser.Post(page, "SaveButton");
		Assert.DoesNotContain(Settings().Elements(tag), e => (string)e.Attribute("HostIPMask") == "*.partner.example");
	}

	[Fact]
	public void ScriptsGridEditsStartTypeAndEnabledState()
	{
		var page = Open(out var browser);
		// Two rounds, ending on the Manual/False pair that ShowsEverySetting expects.
		foreach (var (start, enabled) in new[] { ("Automatic", "True"), ("Manual", "False") })
		{
			page = browser.Post(page, page.LinkTarget("Nightly cleanup", "Edit"));
			var lists = EditNames(page, "ScriptsDatagrid", "select");
			// The first list is the start type, the second the enabled state.
			page = browser.Post(page, page.LinkTarget("Nightly cleanup", "Update"), fields: new() { [lists[0]] = start, [lists[1]] = enabled });
			Assert.Contains("Nightly cleanup C:\\FTP\\Scripts\\cleanup.vbs " + start + " " + enabled, page.Text);
			page = browser.Post(page, "SaveButton");
			var script = XDocument.Load(site.StatePath).Root.Element("scripts").Elements().Single(s => (string)s.Attribute("Name") == "Nightly cleanup");
			// Automatic stores StartType "0" and Manual "1"; Enabled is stored lowercase.
			Assert.Equal(start == "Automatic" ? "0" : "1", (string)script.Attribute("StartType"));
			Assert.Equal(enabled.ToLowerInvariant(), (string)script.Attribute("Enabled"));
		}
	}

	[Fact]
	public void CertificateListsOfferTheStoredCertificatesAndKeepTheChosenOnes()
	{
		var page = Open(out _);
		// Each stored certificate is offered with its identifier as value and its name as text.
		Assert.Contains("<option value=\"C18E6B05F3A94D27B0E5C81F6A3D92B47E0C5A16\">files.pelbe.example</option>", page.Html);
		Assert.Contains("<option value=\"0B6E93F2A5C18D47E2B9F06C3A1D58E47B2C90F1\">Pelbe Internal CA</option>", page.Html);
		Assert.Equal("3F9A2C71D04B8E65A1C3F0927B6D4E18C5A09F33", page.Options("ServerCertDropDownList", true).Single());
		Assert.Equal("A7D41E0B93C2F8756D1A04E9B3C86F20E7D5194C", page.Options("IssuerCertDropdownlist", true).Single());
		// Chooses the other two certificates; the server choice is checked on the reopened page,
		// the issuer choice in the file.
		Save(new() { ["ServerCertDropDownList"] = "C18E6B05F3A94D27B0E5C81F6A3D92B47E0C5A16", ["IssuerCertDropdownlist"] = "0B6E93F2A5C18D47E2B9F06C3A1D58E47B2C90F1" });
		page = Open(out _);
		Assert.Equal("C18E6B05F3A94D27B0E5C81F6A3D92B47E0C5A16", page.Options("ServerCertDropDownList", true).Single());
		Assert.Equal("0B6E93F2A5C18D47E2B9F06C3A1D58E47B2C90F1", (string)Settings().Attribute("IssuerCertificateHashID"));
		// Saves the original choices back.
		Save(new() { ["ServerCertDropDownList"] = "3F9A2C71D04B8E65A1C3F0927B6D4E18C5A09F33", ["IssuerCertDropdownlist"] = "A7D41E0B93C2F8756D1A04E9B3C86F20E7D5194C" });
	}
}
