/*
 * Checks the statistics page's charts by writing USERLOGS rows into the state file, choosing a
 * chart type and date through postbacks, and reducing the chart table to a one-line summary. With
 * swaps in the rows and the IsSQLProvider flag and restores both, Show makes the two postbacks,
 * and Chart builds the summary each test compares with an expected string. Sizes are in KB, and a
 * chart's unit is the largest one its biggest value is strictly above.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace PelbeLix.Tests;

/// <summary>The statistics page: its six charts over USERLOGS rows the tests write, in both query dialects.</summary>
[Collection("site")]
public class StatsTests
{
	readonly SiteFixture site;

	public StatsTests(SiteFixture site) => this.site = site;

	// LOGIN, KB downloaded, KB uploaded; the last four fall just outside 10 March, March or 2025.
	static readonly (string, double, double)[] March =
	{
		("2025-03-10T09:15:00", 2048, 1024), ("2025-03-10T09:45:00", 1024, 0), ("2025-03-10T17:05:00", 512, 512),
		("2025-03-22T12:00:00", 4096, 0), ("2025-07-04T08:00:00", 3145728, 0),
		("2025-03-09T23:59:59", 100, 0), ("2025-04-10T09:00:00", 999, 999), ("2024-03-10T09:00:00", 999, 999), ("2026-01-01T00:00:00", 999, 999),
	};

	static readonly string[] Types = { "Daily Data Transfers", "Monthly Data Transfers", "Yearly Data Transfers", "Daily Logins", "Monthly Logins", "Yearly Logins" };

	[Fact]
	public void FirstVisitShowsThisMonthsTransfersPerDay()
	{
		var now = DateTime.Now;
		// One row at 10:00 on the first of the current month gives the default monthly view a
		// point at day 1: 3072 KB is 3.00 MB down and 1024 KB is 1.00 MB up.
		With(new[] { (new DateTime(now.Year, now.Month, 1, 10, 0, 0).ToString("s"), 3072.0, 1024.0) }, false, () =>
		{
			var page = site.SignedIn().Get("serverstats.aspx");
			// The calendar starts on today's date.
			Assert.Equal(now.ToString("yyyy-MM-dd"), page.Tag("StatsCalendarPopup")["value"]);
			Assert.Equal("Monthly Data Transfer Graph | Days,MB Downloaded,MB Uploaded | " + DateTime.DaysInMonth(now.Year, now.Month) + " | 1=3.00/1.00 | 3.00 MB", Chart(page));
		});
	}

	/// <summary>
	/// Worked from the March rows. On day 10, hour 9 holds 2048 + 1024 KB = 3.00 MB down and 1.00
	/// MB up, and the 17:05 row gives 0.50/0.50. Day 10 of the month sums 3584 KB = 3.50 MB, and
	/// day 9's 100 KB rounds to 0.10 MB. For the year, March's 7780 KB is 0.01 GB and July's
	/// 3145728 KB is 3.00 GB. A zero upload leaves an empty cell, so nothing follows the slash.
	/// </summary>
	[Theory]
	[InlineData("Daily Data Transfers", "Daily Data Transfer Graph | Hours,MB Downloaded,MB Uploaded | 24 | 9=3.00/1.00 17=0.50/0.50 | 3.00 MB")]
	[InlineData("Monthly Data Transfers", "Monthly Data Transfer Graph | Days,MB Downloaded,MB Uploaded | 31 | 9=0.10/ 10=3.50/1.50 22=4.00/ | 4.00 MB")]
	[InlineData("Yearly Data Transfers", "Yearly Data Transfer Graph | Months,GB Downloaded,GB Uploaded | 12 | Mar=0.01/0.00 Apr=0.00/0.00 Jul=3.00/ | 3.00 GB")]
	[InlineData("Daily Logins", "Daily Connection Graph | Hours,Logins | 24 | 9=2 17=1 | 2.00 Lg")]
	[InlineData("Monthly Logins", "Monthly Connection Graph | Days,Logins | 31 | 9=1 10=3 22=1 | 3.00 Lg")]
	[InlineData("Yearly Logins", "Yearly Connection Graph | Months,Logins | 12 | Mar=5 Apr=1 Jul=1 | 5.00 Lg")]
	public void EachTypeShowsItsChartForTheCalendarDateLeavingOutOtherPeriods(string type, string chart)
	{
		With(March, false, () => Assert.Equal(chart, Chart(Show(site.SignedIn(), type, "2025-03-10"))));
	}

	[Fact]
	public void ChangingTheDateRedrawsTheChartForThatDate()
	{
		With(March, false, () =>
		{
			var browser = site.SignedIn();
			// Posting only a date keeps the default monthly transfer chart. For July, the 3145728
			// KB row lifts the unit to GB.
			var page = browser.Post(browser.Get("serverstats.aspx"), "StatsCalendarPopup", fields: new() { ["StatsCalendarPopup"] = "2025-03-10" });
			Assert.Contains("| 9=0.10/ 10=3.50/1.50 22=4.00/ |", Chart(page));
			page = browser.Post(page, "StatsCalendarPopup", fields: new() { ["StatsCalendarPopup"] = "2025-07-04" });
			Assert.Equal("Monthly Data Transfer Graph | Days,GB Downloaded,GB Uploaded | 31 | 4=3.00/ | 3.00 GB", Chart(page));
		});
	}

	[Fact]
	public void BothDialectsGiveTheSameChart()
	{
		string[] access = null, sql = null;
		// The same rows are charted for each type, once with IsSQLProvider false and once true,
		// and the six summaries must match in order.
		With(March, false, () => access = Types.Select(t => Chart(Show(site.SignedIn(), t, "2025-03-10"))).ToArray());
		With(March, true, () => sql = Types.Select(t => Chart(Show(site.SignedIn(), t, "2025-03-10"))).ToArray());
		Assert.Equal(access, sql);
	}

	[Fact]
	public void DataLabelsShowOnlyForValuesAboveZero()
	{
		// 0.004 KB is above zero, so it gets a 0.00 label, while the zero upload gets none. The
		// unit stays KB because nothing exceeds 1024.
		With(new[] { ("2025-03-10T03:00:00", 0.004, 0.0) }, false, () =>
			Assert.Equal("Daily Data Transfer Graph | Hours,KB Downloaded,KB Uploaded | 24 | 3=0.00/ | 0.00 KB", Chart(Show(site.SignedIn(), "Daily Data Transfers", "2025-03-10"))));
	}

	/// <summary>
	/// 1024 KB is not above 1 MB, so it stays in KB. 1025 KB gives MB, with 100 KB shown as 0.10.
	/// 1048576 KB is 1,024.00 MB, and one more KB tips the chart into GB.
	/// </summary>
	[Theory]
	[InlineData(1024, 10, "KB Downloaded,KB Uploaded | 24 | 3=1024.00/10.00 | 1,024.00 KB")]
	[InlineData(100, 1025, "MB Downloaded,MB Uploaded | 24 | 3=0.10/1.00 | 1.00 MB")]
	[InlineData(1048576, 0, "MB Downloaded,MB Uploaded | 24 | 3=1024.00/ | 1,024.00 MB")]
	[InlineData(0, 1048577, "GB Downloaded,GB Uploaded | 24 | 3=/1.00 | 1.00 GB")]
	public void UnitFollowsTheLargestValueOfEitherSeries(double down, double up, string chart)
	{
		With(new[] { ("2025-03-10T03:00:00", down, up) }, false, () =>
			Assert.Equal("Daily Data Transfer Graph | Hours," + chart, Chart(Show(site.SignedIn(), "Daily Data Transfers", "2025-03-10"))));
	}

	[Fact]
	public void MonthlyChartOfALeapFebruaryHasItsTwentyNinthDay()
	{
		// A leap-year February must give 29 day points.
		With(new[] { ("2024-02-29T10:00:00", 0.0, 0.0) }, false, () =>
			Assert.Equal("Monthly Connection Graph | Days,Logins | 29 | 29=1 | 1.00 Lg", Chart(Show(site.SignedIn(), "Monthly Logins", "2024-02-10"))));
	}

	// Chooses the type in the list, then the date in the calendar, each posting back as in a browser.
	static Page Show(Browser browser, string type, string date)
	{
		// Each postback sends the control's new value, as a change made in a browser would.
		var page = browser.Post(browser.Get("serverstats.aspx"), "StatsTypeDropDownList", fields: new() { ["StatsTypeDropDownList"] = type });
		return browser.Post(page, "StatsCalendarPopup", fields: new() { ["StatsCalendarPopup"] = date });
	}

	// "caption | X title,legends | point count | x=labels of the points with a label | Y line"
	static string Chart(Page page)
	{
		// Lazy Singleline matches take the first table inside the chart control across line
		// breaks. If the control is missing, table is empty and rows[0] below throws.
		var table = Regex.Match(page.Html, "id=\"ServerChartControl\">\\s*<table>(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
		var rows = Regex.Matches(table, "<tr>(.*?)</tr>", RegexOptions.Singleline)
			.Select(r => Regex.Matches(r.Groups[1].Value, "<t[hd][^>]*>(.*?)</t[hd]>").Select(c => WebUtility.HtmlDecode(c.Groups[1].Value).Trim()).ToArray()).ToList();
		// The first row is the header and the last row is the Y line, so the points are the rows
		// between them.
		var points = rows.Skip(1).SkipLast(1).ToList();
		// A point is listed only when at least one of its value cells is not empty. Its empty
		// cells still show, so 22=4.00/ means there was no upload.
		var labelled = points.Where(p => p.Skip(1).Any(c => c != "")).Select(p => p[0] + "=" + string.Join("/", p.Skip(1)));
		// The last part is the second cell of the final row.
		return string.Join(" | ", WebUtility.HtmlDecode(Regex.Match(table, "<caption>(.*?)</caption>").Groups[1].Value), string.Join(",", rows[0]), points.Count, string.Join(" ", labelled), rows[^1][1]);
	}

	// Runs body with USERLOGS holding these rows and IsSQLProvider set, then puts both back as found.
	void With((string, double, double)[] rows, bool sql, Action body)
	{
		var undo = site.ChangeState(root =>
		{
			// ReplaceNodes drops the USERLOGS rows already there, so each chart sees only these
			// rows. XAttribute writes the doubles in XML's culture-invariant form.
			root.Element("userlogs").ReplaceNodes(rows.Select(r => new XElement("USERLOGS", new XAttribute("LOGIN", r.Item1), new XAttribute("KB_DOWNLOADED", r.Item2), new XAttribute("KB_UPLOADED", r.Item3))));
			root.Element("server").SetAttributeValue("IsSQLProvider", sql);
		});
		try
		{
			body();
		}
		finally
		{
			undo();
		}
	}
}
