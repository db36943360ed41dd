/*
 * Drives the ASP.NET Web Forms site over HTTP by rebuilding, from each returned HTML page, the
 * form a browser would post. One Browser keeps one cookie container, so all its Gets and Posts
 * share one signed-in session. Each response becomes a Page holding the final URL and the HTML.
 * Post starts from the fields that Fields reads off the page, then adds the postback event pair
 * and the caller's overrides, and posts to the first form's action resolved against the page URL.
 * Page offers regex lookups over the HTML that the tests use to pick their next postback.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace PelbeLix.Tests;

/// <summary>A fetched page: its final address and its HTML.</summary>
public sealed class Page
{
	/// <summary>
	/// Set from the response's request URI, which after redirects is the last address requested;
	/// Post resolves the form action against it.
	/// </summary>
	public Uri Url;
	public string Html;

	/// <summary>The page's text with tags removed and entities decoded, spaces collapsed.</summary>
	public string Text => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<script.*?</script>", " ", RegexOptions.Singleline), "<[^>]*>", " ")), @"\s+", " ");

	/// <summary>Attributes of the first tag whose id is the given one.</summary>
	public Dictionary<string, string> Tag(string id)
	{
		// Matches only a double-quoted id and takes the first such tag in document order;
		// Attributes reads the whole tag, and the element name is skipped because no space
		// precedes it.
		var m = Regex.Match(Html, "<[a-zA-Z]+[^>]*\\bid=\"" + Regex.Escape(id) + "\"[^>]*>");
		// Null when no tag has the id, so Disabled and Checked need the id to be on the page.
		return m.Success ? Browser.Attributes(m.Value) : null;
	}

	public bool Disabled(string id) => Tag(id).ContainsKey("disabled");

	public bool Checked(string id) => Tag(id).ContainsKey("checked");

	/// <summary>The option values of the list with this name, or only its selected ones.</summary>
	public string[] Options(string name, bool selected = false) =>
		Regex.Matches(Regex.Match(Html, "<select name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline).Value,
			"<option (selected=\"selected\" )?value=\"([^\"]*)\"").Where(m => !selected || m.Groups[1].Success).Select(m => WebUtility.HtmlDecode(m.Groups[2].Value)).ToArray();

	/// <summary>The __doPostBack target of the link with this text in the first table row holding rowText.</summary>
	public string LinkTarget(string rowText, string linkText)
	{
		// A row that holds rowText but lacks the link is passed over, so a later matching row can
		// still supply the target.
		foreach (Match row in Regex.Matches(Html, "<tr.*?</tr>", RegexOptions.Singleline))
		{
			if (!row.Value.Contains(rowText))
				continue;
			// Reads the HTML-encoded form __doPostBack(&#39;target&#39;,&#39;&#39;), so only links
			// with an empty event argument whose text ends right before a '<' match.
			var link = Regex.Match(row.Value, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>" + Regex.Escape(linkText) + "<");
			if (link.Success)
				return link.Groups[1].Value;
		}
		throw new InvalidOperationException("no link " + linkText + " in a row with " + rowText);
	}
}

/// <summary>
/// Gets pages and posts their forms back as a browser does: every enabled input, checked box, selected
/// option and text area, with __EVENTTARGET/__EVENTARGUMENT as __doPostBack sets them (or a named button).
/// </summary>
public sealed class Browser
{
	/// <summary>
	/// Built once with a cookie container, so session cookies carry across every request.
	/// </summary>
	readonly HttpClient client;
	readonly Uri baseUrl;

	public Browser(string baseUrl)
	{
		this.baseUrl = new Uri(baseUrl);
		// Get and Post block on .Result, so a hung request fails the test after this two-minute
		// timeout.
		client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(120) };
	}

	public Page Get(string path) => Read(client.GetAsync(new Uri(baseUrl, path)).Result);

	public Page Post(Page page, string target = "", string argument = "", Dictionary<string, string> fields = null, string button = null)
	{
		var form = Fields(page.Html, button);
		// The pair is set only when the page has an __EVENTTARGET field or a target is given; an
		// empty target still overwrites, so a plain button post sends empty event fields.
		if (form.ContainsKey("__EVENTTARGET") || target.Length > 0)
		{
			form["__EVENTTARGET"] = target;
			form["__EVENTARGUMENT"] = argument;
		}
		// A null value removes the field, which is how a box is unticked; any other value
		// overrides or adds.
		foreach (var f in fields ?? new())
		{
			if (f.Value == null)
				form.Remove(f.Key);
			else
				form[f.Key] = f.Value;
		}
		// The first form tag must have an action, since the lookup has no fallback; it is
		// HTML-decoded before being resolved against page.Url.
		var action = WebUtility.HtmlDecode(Attributes(Regex.Match(page.Html, "<form[^>]*>").Value)["action"]);
		return Read(client.PostAsync(new Uri(page.Url, action), new FormUrlEncodedContent(form)).Result);
	}

	Page Read(HttpResponseMessage response)
	{
		// The body is read before the status check so the exception can carry the server's
		// response text.
		var html = response.Content.ReadAsStringAsync().Result;
		if (response.StatusCode != HttpStatusCode.OK)
			throw new HttpRequestException(response.StatusCode + " " + response.RequestMessage.RequestUri + "\n" + html);
		return new Page { Url = response.RequestMessage.RequestUri, Html = html };
	}

	public static Dictionary<string, string> Attributes(string tag)
	{
		// Keys compare case-insensitively, a valueless attribute such as disabled maps to "", and
		// a repeated attribute keeps its last value.
		var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		// Only double-quoted values are read: <input type="checkbox" checked name="a"> gives
		// type=checkbox, checked="", name=a.
		foreach (Match m in Regex.Matches(tag, "\\s([\\w:-]+)(?:=\"([^\"]*)\")?"))
			result[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
		return result;
	}

	static Dictionary<string, string> Fields(string html, string button)
	{
		var form = new Dictionary<string, string>();
		foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
		{
			var a = Attributes(m.Value);
			// Unnamed or disabled inputs are never posted, as in a browser.
			if (!a.TryGetValue("name", out var name) || a.ContainsKey("disabled"))
				continue;
			var type = a.GetValueOrDefault("type", "text").ToLowerInvariant();
			if ((type == "checkbox" || type == "radio") && !a.ContainsKey("checked"))
				continue;
			// Submit, image and button inputs are sent only when their name is the button
			// argument, i.e. the one clicked.
			if ((type == "submit" || type == "image" || type == "button") && name != button)
				continue;
			// A ticked box or radio without a value posts "on"; other inputs default to "".
			form[name] = a.GetValueOrDefault("value", type == "checkbox" || type == "radio" ? "on" : "");
		}
		foreach (Match m in Regex.Matches(html, "<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
		{
			var a = Attributes(m.Groups[1].Value);
			if (!a.TryGetValue("name", out var name) || a.ContainsKey("disabled"))
				continue;
			var options = Regex.Matches(m.Groups[2].Value, "<option[^>]*>").Select(o => Attributes(o.Value)).ToList();
			// The first option marked selected wins, else the first option; a list with no options
			// posts nothing, and the chosen option must have a value attribute.
			var chosen = options.FirstOrDefault(o => o.ContainsKey("selected")) ?? options.FirstOrDefault();
			if (chosen != null)
				form[name] = chosen["value"];
		}
		foreach (Match m in Regex.Matches(html, "<textarea([^>]*)>(.*?)</textarea>", RegexOptions.Singleline))
		{
			var a = Attributes(m.Groups[1].Value);
			if (a.TryGetValue("name", out var name) && !a.ContainsKey("disabled"))
				form[name] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
		}
		return form;
	}
}
