/*
 * Starts one instance of the site for the whole site collection and stops it when xUnit disposes
 * the fixture. The constructor finds start.sh by walking up from the test binaries and copies the
 * sample state into a temporary folder. It then picks a loopback port, runs the script with that
 * port and the state path in FTPSERVER_STATE, and waits for the login page to answer. Tests sign
 * in through SignedIn and edit the shared state through ChangeState, undoing each change
 * afterwards.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Xunit;

namespace PelbeLix.Tests;

/// <summary>Starts the site with start.sh on a free port and a scratch copy of the sample state; stops it after.</summary>
public sealed class SiteFixture : IDisposable
{
	public readonly string Root, StatePath, BaseUrl;
	readonly string scratch;
	readonly Process process;

	public SiteFixture()
	{
		Root = AppContext.BaseDirectory;
		// The search walks up one directory at a time. If no parent holds start.sh,
		// GetDirectoryName reaches null and Path.Combine throws.
		while (!File.Exists(Path.Combine(Root, "start.sh")))
			Root = Path.GetDirectoryName(Root);
		scratch = Directory.CreateTempSubdirectory("pelbelix-tests").FullName;
		StatePath = Path.Combine(scratch, "state.xml");
		File.Copy(Path.Combine(Root, "stubs", "state.xml"), StatePath);
		// Port 0 lets the system choose a free port. The listener is stopped at once so that the
		// site can bind that port.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		BaseUrl = "http://127.0.0.1:" + port + "/";
		var info = new ProcessStartInfo("bash", new[] { Path.Combine(Root, "start.sh"), port.ToString() }) { RedirectStandardOutput = true, RedirectStandardError = true };
		info.Environment["FTPSERVER_STATE"] = StatePath;
		process = Process.Start(info);
		// Both redirected streams are drained into empty handlers so that the child process cannot
		// stall on a full pipe.
		process.OutputDataReceived += (s, e) => { };
		process.ErrorDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
		var deadline = DateTime.Now.AddSeconds(180);
		while (true)
		{
			try
			{
				// Request failures are swallowed until the deadline, after which the filter lets
				// them escape. A non-OK answer past the deadline raises the timeout, and a single
				// hanging request can take up to 120 seconds.
				if (client.GetAsync(BaseUrl + "login.aspx").Result.StatusCode == HttpStatusCode.OK)
					break;
			}
			catch (AggregateException) when (DateTime.Now < deadline) { }
			if (DateTime.Now > deadline)
				throw new TimeoutException("the site did not start");
			Thread.Sleep(500);
		}
	}

	/// <summary>A signed-in browser on a new session.</summary>
	public Browser SignedIn()
	{
		var browser = new Browser(BaseUrl);
		var page = browser.Get("login.aspx");
		page = browser.Post(page, "LoginButton", fields: new() { ["UserNameField"] = "admin", ["PasswordField"] = "ftpadmin" });
		Assert.EndsWith("/default.aspx", page.Url.AbsolutePath);
		return browser;
	}

	/// <summary>Changes the state file as the FTP server would; the action returned puts it back as it was.</summary>
	public Action ChangeState(Action<XElement> change)
	{
		// The file is kept as read text rather than as the parsed document, so the undo writes
		// back the text as it was, whatever Save changes in formatting.
		var saved = File.ReadAllText(StatePath);
		var state = XDocument.Load(StatePath);
		change(state.Root);
		state.Save(StatePath);
		return () => File.WriteAllText(StatePath, saved);
	}

	public void Dispose()
	{
		// SIGTERM goes to the bash process started here. The fixture then waits up to 20 seconds
		// before deleting the scratch folder and its state file.
		Process.Start("kill", new[] { "-TERM", process.Id.ToString() }).WaitForExit();
		process.WaitForExit(20000);
		Directory.Delete(scratch, true);
	}
}

/// <summary>
/// Every class marked Collection("site") shares this single fixture, and under xUnit's rules tests
/// in one collection do not run in parallel.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }
