// Stand-in for the COM library BMFTPRealTimeStats, the FTP server's admin API. The server's state is
// the XML file named by the environment variable FTPSERVER_STATE (sample: stubs/state.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace BMFTPRealTimeStats
{
	// The one process-wide store: the state document, read again when the file changed on disk.
	internal static class Store
	{
		static readonly object sync = new object();
		static XDocument doc;
		static DateTime stamp;
		static long size;

		internal static string FileName
		{
			get { return Path.GetFullPath(Environment.GetEnvironmentVariable("FTPSERVER_STATE")); }
		}

		static XElement Root()
		{
			FileInfo f = new FileInfo(FileName);
			if (doc == null || f.LastWriteTimeUtc != stamp || f.Length != size)
			{
				doc = XDocument.Load(f.FullName);
				stamp = f.LastWriteTimeUtc;
				size = f.Length;
			}
			return doc.Root;
		}

		internal static T Read<T>(Func<XElement, T> read)
		{
			lock (sync)
				return read(Root());
		}

		// A detached copy of the element found, or null.
		internal static XElement Copy(Func<XElement, XElement> find)
		{
			return Read(r => { XElement e = find(r); return e == null ? null : new XElement(e); });
		}

		internal static void Change(Action<XElement> change)
		{
			lock (sync)
			{
				change(Root());
				doc.Save(FileName);
				FileInfo f = new FileInfo(FileName);
				stamp = f.LastWriteTimeUtc;
				size = f.Length;
			}
		}

		internal static void Drop()
		{
			lock (sync)
				doc = null;
		}

		internal static object List(IEnumerable<XElement> items, string attribute)
		{
			return items.Select(x => (object)(string)x.Attribute(attribute)).ToArray();
		}
	}

	// Objects whose properties are attributes of one element, each named after its property;
	// a missing attribute reads as 0, false or "".
	public abstract class CStateObject
	{
		internal XElement E;

		internal virtual XAttribute A(string name) { return E.Attribute(name); }
		internal string S([CallerMemberName] string n = null) { return (string)A(n) ?? ""; }
		internal int I([CallerMemberName] string n = null) { return (int?)A(n) ?? 0; }
		internal double D([CallerMemberName] string n = null) { return (double?)A(n) ?? 0; }
		internal bool B([CallerMemberName] string n = null) { return (bool?)A(n) ?? false; }
		internal DateTime T([CallerMemberName] string n = null) { return (DateTime?)A(n) ?? DateTime.Today; }
		internal void Set(object v, [CallerMemberName] string n = null) { E.SetAttributeValue(n, v); }
	}

	public interface CServer
	{
		bool IsOnline { get; }
		void OpenServer();
		void OpenSite();
		void CloseServer();
		void CloseSite(string message);
	}

	// Live view of the server: status counters, lists, and the changes the server makes at once.
	public class CServerClass : CStateObject, CServer
	{
		internal override XAttribute A(string name) { return Store.Read(r => r.Element("server").Attribute(name)); }

		public bool IsOnline { get { return B(); } }
		public bool IsSiteOpen { get { return B(); } }
		public string ServerName { get { return Store.Read(r => (string)r.Element("settings").Attribute("ServerName")); } }
		public string VersionString { get { return S(); } }
		public string TimeZoneName { get { return S(); } }
		public DateTime StartTime { get { return T(); } }
		public int ConnectedUsers { get { return Store.Read(r => r.Element("clients").Elements().Count()); } }
		public double KBDownloaded { get { return D(); } }
		public double KBUploaded { get { return D(); } }
		public int FilesDownloaded { get { return I(); } }
		public int FilesUploaded { get { return I(); } }
		public int ActiveDownloads { get { return Active("Downloading"); } }
		public int ActiveUploads { get { return Active("Uploading"); } }
		public double DownloadBandwidth { get { return D(); } }
		public double UploadBandwidth { get { return D(); } }
		public double PeakDownloadBandwidth { get { return D(); } }
		public double PeakUploadBandwidth { get { return D(); } }
		public bool IsSQLProvider { get { return B(); } }

		public string ConnectionString
		{
			get { return (IsSQLProvider ? "Provider=SQLOLEDB" : "Provider=Microsoft.Jet.OLEDB.4.0") + ";Data Source=" + Store.FileName; }
		}

		public string ClientIDs
		{
			get { return Store.Read(r => string.Join("\r\n", r.Element("clients").Elements().Select(c => (string)c.Attribute("ClientID")))); }
		}

		int Active(string activity)
		{
			return Store.Read(r => r.Element("clients").Elements().Count(c => ((string)c.Attribute("Activity") ?? "").StartsWith(activity)));
		}

		static void SetServer(string name, object value)
		{
			Store.Change(r => r.Element("server").SetAttributeValue(name, value));
		}

		public void OpenServer() { SetServer("IsOnline", true); }
		public void CloseServer() { SetServer("IsOnline", false); }
		public void OpenSite() { SetServer("IsSiteOpen", true); }

		public void CloseSite(string message)
		{
			SetServer("IsSiteOpen", false);
			SetServer("SiteClosedMessage", message);
		}

		public object GetServerLogs() { return Store.Read<object>(r => r.Element("logs").Elements().Select(l => (object)l.Value).ToArray()); }
		public object GetIPBanList() { return Store.Read(r => Store.List(r.Element("bans").Elements(), "IP")); }
		public object GetAccountList(string server) { return Store.Read(r => Store.List(r.Element("users").Elements(), "Profilename")); }
		public object GetGroupList(string server) { return Store.Read(r => Store.List(r.Element("groups").Elements(), "Name")); }

		public void RemoveIPBan(string ip)
		{
			Store.Change(r => r.Element("bans").Elements().Where(b => (string)b.Attribute("IP") == ip).Remove());
		}

		public void DeleteAccount(string server, string name)
		{
			Store.Change(r => r.Element("users").Elements().Where(u => (string)u.Attribute("Profilename") == name).Remove());
		}

		// Members of the group are deleted with it, or else left as normal accounts.
		public void DeleteGroup(string server, string name, bool deleteAccounts)
		{
			Store.Change(r =>
			{
				r.Element("groups").Elements().Where(g => (string)g.Attribute("Name") == name).Remove();
				foreach (XElement u in r.Element("users").Elements().Where(x => (string)x.Attribute("GroupName") == name).ToList())
				{
					if (deleteAccounts)
						u.Remove();
					else
						u.SetAttributeValue("GroupName", null);
				}
			});
		}

		static XElement Client(XElement root, int id)
		{
			return root.Element("clients").Elements().FirstOrDefault(c => (int)c.Attribute("ClientID") == id);
		}

		public object GetClientObject(int id)
		{
			XElement c = Store.Copy(r => Client(r, id));
			return c == null ? null : new CClientClass(c);
		}

		public object get_GetClient(int id) { return GetClientObject(id); }

		// Disconnects the client; with ban its address joins the ban list.
		public void KickID(int id, bool ban)
		{
			Store.Change(r =>
			{
				XElement c = Client(r, id);
				if (c == null)
					return;
				c.Remove();
				if (ban)
					r.Element("bans").Add(new XElement("ban", new XAttribute("IP", (string)c.Attribute("RemoteIP"))));
			});
		}

		public void ClearUserDBCache() { Store.Drop(); }
		public void ReloadServerSettings() { Store.Drop(); }
	}

	// A snapshot of one connected client.
	public class CClientClass : CStateObject
	{
		internal CClientClass(XElement e) { E = e; }

		public string Profilename { get { return S(); } }
		public string RemoteIP { get { return S(); } }
		public DateTime LoginDate { get { return T(); } }
		public double KBUploaded { get { return D(); } }
		public double KBDownloaded { get { return D(); } }
		public int FilesUploaded { get { return I(); } }
		public int FilesDownloaded { get { return I(); } }
		public string Activity { get { return S(); } }
		public string CurrentFolder { get { return S(); } }
		public object GetDownloadHistory() { return Lines("download"); }
		public object GetUploadHistory() { return Lines("upload"); }
		public object GetClientLogs() { return Lines("log"); }

		object Lines(string tag) { return E.Elements(tag).Select(x => (object)x.Value).ToArray(); }
	}

	// Working copy of a user account or a group; changes reach the store on Save.
	public abstract class CAccountClass : CStateObject
	{
		readonly string list, key;
		string stored;

		internal CAccountClass(string list, string key)
		{
			this.list = list;
			this.key = key;
		}

		XElement Find(XElement root, string name)
		{
			return root.Element(list).Elements().FirstOrDefault(a => (string)a.Attribute(key) == name);
		}

		internal bool Load(string name)
		{
			E = Store.Copy(r => Find(r, name));
			stored = name;
			return E != null;
		}

		// Adds a new account with a root folder (the default folder when path is empty); false if
		// the name is taken.
		internal bool AddNew(string tag, string name, string path, params XAttribute[] content)
		{
			bool added = false;
			Store.Change(r =>
			{
				if (Find(r, name) != null)
					return;
				if (path.Length == 0)
					path = (string)r.Element("settings").Attribute("DefaultFolder") ?? "";
				r.Element(list).Add(new XElement(tag, new XAttribute(key, name), content,
					new XElement("folder", new XAttribute("FolderID", 0), new XAttribute("Kind", "root"),
						new XAttribute("Alias", "/"), new XAttribute("PathName", path), new XAttribute("Perms", "LRP")),
					new XElement("ratio"), new XElement("quota")));
				added = true;
			});
			return added;
		}

		// Replaces the stored entry (found by the name it had when opened), so a rename keeps one entry.
		public void Save()
		{
			string old = stored, name = S(key);
			XElement copy = new XElement(E);
			Store.Change(r =>
			{
				XElement e = Find(r, old);
				if (e != null)
					e.ReplaceWith(copy);
				else
					r.Element(list).Add(copy);
				if (list == "groups")
				{
					foreach (XElement u in r.Element("users").Elements().Where(x => (string)x.Attribute("GroupName") == old))
						u.SetAttributeValue("GroupName", name);
				}
			});
			stored = name;
		}

		public int MaximumLogins { get { return I(); } set { Set(value); } }
		public int IdleTimeout { get { return I(); } set { Set(value); } }
		public string DisabledMessage { get { return S(); } set { Set(value); } }
		public int MaxSameIPLogin { get { return I(); } set { Set(value); } }
		public string CustomListenAddress { get { return S(); } set { Set(value); } }
		public int CustomListenPort { get { return I(); } set { Set(value); } }
		public int MaxDownloadBandwidth { get { return I(); } set { Set(value); } }
		public int MaxUploadBandwidth { get { return I(); } set { Set(value); } }
		public int ConnectionLoginAttempts { get { return I(); } set { Set(value); } }
		public int ConnectionRetryInterval { get { return I(); } set { Set(value); } }
		public int BanInterval { get { return I(); } set { Set(value); } }
		public bool EnableMaxSameLoginIPCheck { get { return B(); } set { Set(value); } }
		public bool HideHiddenFilesFolders { get { return B(); } set { Set(value); } }
		public bool BlockFXP { get { return B(); } set { Set(value); } }
		public bool OwnerCreate { get { return B(); } set { Set(value); } }
		public bool EnableCustomListen { get { return B(); } set { Set(value); } }
		public bool EnableBandwidthControl { get { return B(); } set { Set(value); } }
		public bool ShareBandwidth { get { return B(); } set { Set(value); } }
		public bool HammerBan { get { return B(); } set { Set(value); } }
		public bool GlobalPermBan { get { return B(); } set { Set(value); } }
		public bool AllowIdling { get { return B(); } set { Set(value); } }
		public bool UseIPRules { get { return B(); } set { Set(value); } }
		public bool BlockUnlistedIPMasks { get { return B(); } set { Set(value); } }
		public bool SiteAddUser { get { return B(); } set { Set(value); } }
		public bool SiteDelUser { get { return B(); } set { Set(value); } }
		public bool SiteChangePassword { get { return B(); } set { Set(value); } }
		public bool SiteDisableUser { get { return B(); } set { Set(value); } }
		public bool SiteEnableUser { get { return B(); } set { Set(value); } }
		public bool SiteUserInfo { get { return B(); } set { Set(value); } }
		public bool SiteClose { get { return B(); } set { Set(value); } }
		public bool SiteOpen { get { return B(); } set { Set(value); } }
		public bool SiteTime { get { return B(); } set { Set(value); } }
		public bool SiteWho { get { return B(); } set { Set(value); } }
		public bool SiteKick { get { return B(); } set { Set(value); } }
		public int BanType { get { return I(); } set { Set(value); } }
		public int IdleType { get { return I(); } set { Set(value); } }

		public object GetRatio() { return new CRatioClass(Child("ratio")); }
		public object GetQuota() { return new CQuotaClass(Child("quota")); }

		XElement Child(string tag)
		{
			if (E.Element(tag) == null)
				E.Add(new XElement(tag));
			return E.Element(tag);
		}

		public object GetScriptsIDList() { return Store.List(E.Elements("script"), "GUID"); }

		public void AddScriptID(string id)
		{
			if (!E.Elements("script").Any(s => (string)s.Attribute("GUID") == id))
				E.Add(new XElement("script", new XAttribute("GUID", id)));
		}

		public void RemoveScriptID(string id) { E.Elements("script").Where(s => (string)s.Attribute("GUID") == id).Remove(); }

		// Folders: one root, virtual folders under it, special folders under the root or a virtual one.
		XElement Folder(int id, string kind)
		{
			return E.Elements("folder").FirstOrDefault(f => (int)f.Attribute("FolderID") == id && (kind == null || (string)f.Attribute("Kind") == kind));
		}

		static object Wrap(XElement folder) { return folder == null ? null : new CFolderClass(folder); }

		object Children(int parent, string kind)
		{
			return E.Elements("folder").Where(f => (string)f.Attribute("Kind") == kind && (int?)f.Attribute("ParentID") == parent)
				.Select(f => (object)(int)f.Attribute("FolderID")).ToArray();
		}

		XElement Root { get { return E.Elements("folder").FirstOrDefault(f => (string)f.Attribute("Kind") == "root"); } }

		public object GetRootFolder() { return Wrap(Root); }
		public object GetVirtualFolders(int parent) { return Children(parent, "virtual"); }
		public object GetSpecialFolders(int parent) { return Children(parent, "special"); }
		public object GetVirtualFolder(int id) { return Wrap(Folder(id, "virtual")); }
		public object GetSpecialFolder(int id) { return Wrap(Folder(id, "special")); }
		public object CreateVirtualFolder(string alias, string path) { return NewFolder("virtual", (int)Root.Attribute("FolderID"), alias, path); }
		public object CreateSpecialFolder(int parent, string path) { return NewFolder("special", parent, null, path); }

		object NewFolder(string kind, int parent, string alias, string path)
		{
			XElement f = new XElement("folder", new XAttribute("FolderID", E.Elements("folder").Max(x => (int)x.Attribute("FolderID")) + 1),
				new XAttribute("Kind", kind), new XAttribute("ParentID", parent), new XAttribute("PathName", path), new XAttribute("Perms", "LR"));
			f.SetAttributeValue("Alias", alias);
			E.Add(f);
			return Wrap(f);
		}

		// Deletes a virtual or special folder and the special folders under it.
		public bool DeleteFolder(int id)
		{
			XElement f = Folder(id, null);
			if (f == null || (string)f.Attribute("Kind") == "root")
				return false;
			E.Elements("folder").Where(x => (int?)x.Attribute("ParentID") == id).Remove();
			f.Remove();
			return true;
		}

		internal string RootPath { get { return (string)Root.Attribute("PathName"); } }
	}

	public class CUserClass : CAccountClass
	{
		public CUserClass() : base("users", "Profilename") { }

		public bool Open(string server, string name) { return Load(name); }

		public bool Create(string server, string name, string password, int passwordFormat, string homeFolder)
		{
			return Add(name, password, passwordFormat, homeFolder, null);
		}

		// A new enabled account, in the group when one is named.
		internal bool Add(string name, string password, int passwordFormat, string homeFolder, string group)
		{
			return AddNew("user", name, homeFolder, new XAttribute("Username", name), new XAttribute("Password", password),
				new XAttribute("PasswordFormat", passwordFormat), new XAttribute("EnableAccount", true),
				group == null ? null : new XAttribute("GroupName", group));
		}

		public string Profilename { get { return S(); } set { Set(value); } }
		public string Username { get { return S(); } set { Set(value); } }
		public bool InGroup { get { return GroupName.Length > 0; } }
		public string GroupName { get { return S(); } }
		public void ChangePassword(string password) { Set(password, "Password"); }
		public DateTime ExpiryDate { get { return T(); } set { Set(value); } }
		public string EmailAddress { get { return S(); } set { Set(value); } }
		public bool UseExpireDate { get { return B(); } set { Set(value); } }
		public bool AllowAnonymousAccess { get { return B(); } set { Set(value); } }
		public bool EnableAccount { get { return B(); } set { Set(value); } }
		public bool BypassServerMax { get { return B(); } set { Set(value); } }
		public int RatioProperties { get { return I(); } set { Set(value); } }
		public int QuotaProperties { get { return I(); } set { Set(value); } }
		public int IPRulesProperties { get { return I(); } set { Set(value); } }
		public int ScriptProperties { get { return I(); } set { Set(value); } }
		public bool OSAuthentication { get { return B(); } set { Set(value); } }
		public bool EnableImpersonation { get { return B(); } set { Set(value); } }
		public string AuthenticationServer { get { return S(); } set { Set(value); } }

		// FolderMode: 0 merge account and group folders, 1 account folders only, 2 group folders only.
		public bool MergeAccountParentFolders { get { return I("FolderMode") == 0; } set { FolderMode(0, value); } }
		public bool UseAccountFolders { get { return I("FolderMode") == 1; } set { FolderMode(1, value); } }
		public bool UseParentFolders { get { return I("FolderMode") == 2; } set { FolderMode(2, value); } }

		void FolderMode(int mode, bool on)
		{
			if (on)
				Set(mode, "FolderMode");
		}

		public object GetIPRulesObject() { return new CUserIPRulesClass(E); }
	}

	public class CGroupClass : CAccountClass
	{
		public CGroupClass() : base("groups", "Name") { }

		public bool Open(string server, string name) { return Load(name); }
		public bool Create(string server, string name, string rootFolder) { return AddNew("group", name, rootFolder); }

		// A new account in this group, sharing the group's root folder.
		public bool AddAccount(string server, string name, string password, int passwordFormat)
		{
			return new CUserClass().Add(name, password, passwordFormat, RootPath, Name);
		}

		public string Name { get { return S(); } set { Set(value); } }
		public string SharedFolderName { get { return S(); } set { Set(value); } }
		public bool SeparateSharedFolder { get { return B(); } set { Set(value); } }
		public bool AutoCreateAccountFolders { get { return B(); } set { Set(value); } }
		public bool ApplyMaxUsersToGroup { get { return B(); } set { Set(value); } }

		public object GetIPRulesObject() { return new CGroupIPRulesClass(E); }
	}

	// Folder of an account's working copy. Perms letters: L list, C create folders, K delete folders,
	// X deny access, R read, W write, N rename, D delete files, A append (resume), P pass flags down.
	public class CFolderClass : CStateObject
	{
		internal CFolderClass(XElement e) { E = e; }

		public int FolderID { get { return I(); } }
		public string Alias { get { return S(); } set { Set(value); } }
		public string PathName { get { return S(); } set { Set(value); } }
		public bool ListFolderPermission { get { return P('L'); } set { P('L', value); } }
		public bool CreateFolderPermission { get { return P('C'); } set { P('C', value); } }
		public bool DeleteFolderPermission { get { return P('K'); } set { P('K', value); } }
		public bool DenyFolderPermission { get { return P('X'); } set { P('X', value); } }
		public bool ReadFilePermission { get { return P('R'); } set { P('R', value); } }
		public bool WriteFilePermission { get { return P('W'); } set { P('W', value); } }
		public bool RenameFilePermission { get { return P('N'); } set { P('N', value); } }
		public bool DeleteFilePermission { get { return P('D'); } set { P('D', value); } }
		public bool AppendFilePermission { get { return P('A'); } set { P('A', value); } }
		public bool PassDownFlags { get { return P('P'); } set { P('P', value); } }

		bool P(char flag) { return S("Perms").IndexOf(flag) >= 0; }
		void P(char flag, bool on)
		{
			string p = S("Perms").Replace(flag.ToString(), "");
			Set(on ? p + flag : p, "Perms");
		}

		XElement Merge(string path) { return E.Elements("merge").FirstOrDefault(m => (string)m.Attribute("Path") == path); }

		public object GetMergeFolders() { return Store.List(E.Elements("merge"), "Path"); }

		public bool AddMergeFolder(string path)
		{
			if (Merge(path) != null)
				return false;
			E.Add(new XElement("merge", new XAttribute("Path", path)));
			return true;
		}

		public bool DeleteMergeFolder(string path)
		{
			XElement m = Merge(path);
			if (m == null)
				return false;
			m.Remove();
			return true;
		}
	}

	public class CRatioClass : CStateObject
	{
		internal CRatioClass(XElement e) { E = e; }

		public bool Enable { get { return B(); } set { Set(value); } }
		public int UploadRatio { get { return I(); } set { Set(value); } }
		public int DownloadRatio { get { return I(); } set { Set(value); } }
		public int Credits { get { return I(); } set { Set(value); } }
		public int Type { get { return I(); } set { Set(value); } }
	}

	public class CQuotaClass : CStateObject
	{
		internal CQuotaClass(XElement e) { E = e; }

		public bool Enable { get { return B(); } set { Set(value); } }
		public bool ShowQuotaUpdates { get { return B(); } set { Set(value); } }
		public int MaximumQuota { get { return I(); } set { Set(value); } }
		public int Type { get { return I(); } set { Set(value); } }
	}

	// Child entries of an element, keyed by one attribute (a GUID, or an interface's IP).
	public abstract class CEntryList
	{
		internal readonly XElement E;
		readonly string tag, key;

		internal CEntryList(XElement owner, string tag, string key)
		{
			E = owner;
			this.tag = tag;
			this.key = key;
		}

		XElement Entry(string id) { return E.Elements(tag).FirstOrDefault(x => (string)x.Attribute(key) == id); }
		XAttribute At(string id, string n) { XElement x = Entry(id); return x == null ? null : x.Attribute(n); }

		internal object Ids() { return Store.List(E.Elements(tag), key); }
		internal string Str(string id, string n) { return (string)At(id, n) ?? ""; }
		internal int Int(string id, string n) { return (int?)At(id, n) ?? 0; }
		internal bool Bool(string id, string n) { return (bool?)At(id, n) ?? false; }

		internal void Set(string id, string n, object v)
		{
			XElement x = Entry(id);
			if (x != null)
				x.SetAttributeValue(n, v);
		}

		internal void Add(params XAttribute[] content) { E.Add(new XElement(tag, new XAttribute(key, Guid.NewGuid().ToString("B").ToUpperInvariant()), content)); }
		internal void Remove(string id) { E.Elements(tag).Where(x => (string)x.Attribute(key) == id).Remove(); }
	}

	// IP rules of an account's working copy: Type 0 allow, 1 deny.
	public abstract class CIPRulesClass : CEntryList
	{
		internal CIPRulesClass(XElement account) : base(account, "iprule", "GUID") { }

		public object GetIPRulesList() { return Ids(); }
		public string GetHostIPMask(string id) { return Str(id, "HostIPMask"); }
		public int GetRuleType(string id) { return Int(id, "Type"); }
		public bool GetEnableStatus(string id) { return Bool(id, "Enabled"); }
		public void SetHostIPMask(string id, string mask) { Set(id, "HostIPMask", mask); }
		public void SetRuleType(string id, int type) { Set(id, "Type", type); }
		public void SetEnableStatus(string id, bool enabled) { Set(id, "Enabled", enabled); }
		public void RemoveIPRule(string id) { Remove(id); }

		public void AddIPRule(string mask, int type, bool enabled)
		{
			Add(new XAttribute("HostIPMask", mask), new XAttribute("Type", type), new XAttribute("Enabled", enabled));
		}
	}

	public class CUserIPRulesClass : CIPRulesClass
	{
		internal CUserIPRulesClass(XElement account) : base(account) { }
	}

	public class CGroupIPRulesClass : CIPRulesClass
	{
		internal CGroupIPRulesClass(XElement account) : base(account) { }
	}

	// Server settings: a working copy of one settings profile, stored by Save.
	public class CServerSettingsClass : CStateObject
	{
		string profile;

		static XElement Find(XElement root, string profile)
		{
			return root.Elements("settings").FirstOrDefault(s => (string)s.Attribute("Profile") == profile);
		}

		public bool Open(string server, string profile)
		{
			this.profile = profile;
			E = Store.Copy(r => Find(r, profile));
			return E != null;
		}

		public void Save()
		{
			XElement copy = new XElement(E);
			Store.Change(r => Find(r, profile).ReplaceWith(copy));
		}

		// The machine's addresses the server can listen on; needs no Open.
		public object GetAllInterfaces() { return Store.Read(r => Store.List(r.Element("settings").Elements("interface"), "IP")); }
		public object GetInterfacesObject() { return new CServerInterfacesClass(E); }
		public object GetRestrictionsObject() { return new CServerRestrictionsClass(E); }
		public object GetExclusionsObject() { return new CServerExclusionsClass(E); }

		public string ServerName { get { return S(); } set { Set(value); } }
		public string DefaultFolder { get { return S(); } set { Set(value); } }
		public string PassiveHostIP { get { return S(); } set { Set(value); } }
		public string ServerCertificateHashID { get { return S(); } set { Set(value); } }
		public string IssuerCertificateHashID { get { return S(); } set { Set(value); } }
		public int DefaultPort { get { return I(); } set { Set(value); } }
		public int MaximumLogins { get { return I(); } set { Set(value); } }
		public int MaximumLoginAttempts { get { return I(); } set { Set(value); } }
		public int MinumumConnectionInterval { get { return I(); } set { Set(value); } }
		public int BanInterval { get { return I(); } set { Set(value); } }
		public int MaximumLoginFailures { get { return I(); } set { Set(value); } }
		public int ScriptTimeout { get { return I(); } set { Set(value); } }
		public int DataConnectionTimeout { get { return I(); } set { Set(value); } }
		public int DataTransferTimeout { get { return I(); } set { Set(value); } }
		public int StatusUpdateResolution { get { return I(); } set { Set(value); } }
		public int TransferUpdateResolution { get { return I(); } set { Set(value); } }
		public int UploadBandwidthCap { get { return I(); } set { Set(value); } }
		public int DownloadBandwidthCap { get { return I(); } set { Set(value); } }
		public int MinimumDataPortRange { get { return I(); } set { Set(value); } }
		public int MaximumDataPortRange { get { return I(); } set { Set(value); } }
		public int SSLSecurityMode { get { return I(); } set { Set(value); } }
		public int SSLAuthenticationType { get { return I(); } set { Set(value); } }
		public int SSLCertificateVerification { get { return I(); } set { Set(value); } }
		public int DataConnectionConfig { get { return I(); } set { Set(value); } }
		public int DefaultPasswordFormat { get { return I(); } set { Set(value); } }
		public bool UseDefaultPort { get { return B(); } set { Set(value); } }
		public bool UseServerMax { get { return B(); } set { Set(value); } }
		public bool AutoActivateOnStartup { get { return B(); } set { Set(value); } }
		public bool ReportRealtimeStats { get { return B(); } set { Set(value); } }
		public bool UseCaseSensitiveUserNames { get { return B(); } set { Set(value); } }
		public bool UseCaseSensitivePasswords { get { return B(); } set { Set(value); } }
		public bool LogClientActivity { get { return B(); } set { Set(value); } }
		public bool EnableDatabaseCaching { get { return B(); } set { Set(value); } }
		public bool UseLocalTimeFileListing { get { return B(); } set { Set(value); } }
		public bool ShowFileOwnership { get { return B(); } set { Set(value); } }
		public bool DeleteToRecycleBin { get { return B(); } set { Set(value); } }
		public bool RememberServerState { get { return B(); } set { Set(value); } }
		public bool DetectIPAddressChange { get { return B(); } set { Set(value); } }
		public bool AutoDetectPrivateDataIPs { get { return B(); } set { Set(value); } }
		public bool BindDataIPtoControlIP { get { return B(); } set { Set(value); } }
		public bool BindRFCDataPort { get { return B(); } set { Set(value); } }
		public bool UseUploadBandwidthCap { get { return B(); } set { Set(value); } }
		public bool UseDownloadBandwidthCap { get { return B(); } set { Set(value); } }
		public bool UseDomainRestrictions { get { return B(); } set { Set(value); } }
		public bool BlockUnspecifiedDomains { get { return B(); } set { Set(value); } }
		public bool UseIPExclusions { get { return B(); } set { Set(value); } }
		public bool EnableScripting { get { return B(); } set { Set(value); } }
		public bool UsePassiveIP { get { return B(); } set { Set(value); } }
		public bool UseDataPortRange { get { return B(); } set { Set(value); } }
		public bool UseDefaultInterface { get { return B(); } set { Set(value); } }
		public bool BanHammeringIPs { get { return B(); } set { Set(value); } }
		public bool AutoBanOnLoginFailures { get { return B(); } set { Set(value); } }
		public bool ValidateHomeFolder { get { return B(); } set { Set(value); } }
	}

	public class CServerInterfacesClass : CEntryList
	{
		internal CServerInterfacesClass(XElement settings) : base(settings, "interface", "IP") { }

		public object GetInterfaceList() { return Ids(); }
		public bool IsInterfaceEnabled(string ip) { return Bool(ip, "Enabled"); }
		public void EnableInterface(string ip) { Set(ip, "Enabled", true); }
		public void DisableInterface(string ip) { Set(ip, "Enabled", false); }
	}

	public class CServerRestrictionsClass : CEntryList
	{
		public enum RESTRICTION_TYPE { ALLOW_ACCESS = 0, DENY_ACCESS = 1 }

		internal CServerRestrictionsClass(XElement settings) : base(settings, "restriction", "GUID") { }

		public object GetRestrictionsIDList() { return Ids(); }
		public string GetHostIPMask(string id) { return Str(id, "HostIPMask"); }
		public int GetRestrictionType(string id) { return Int(id, "Type"); }
		public void SetHostIPMask(string id, string mask) { Set(id, "HostIPMask", mask); }
		public void SetRestrictionType(string id, int type) { Set(id, "Type", type); }
		public void AddEntry(string mask, int type) { Add(new XAttribute("HostIPMask", mask), new XAttribute("Type", type)); }
		public void RemoveEntry(string id) { Remove(id); }
	}

	public class CServerExclusionsClass : CEntryList
	{
		public enum EXCLUSION_TYPES { EXCLUDE_BANDWIDTH = 0, EXCLUDE_FXP_CLIENT = 1, EXCLUDE_FXP_SERVER = 2, EXCLUDE_RETRYBAN = 3, EXCLUDE_HAMMERBAN = 4 }

		internal CServerExclusionsClass(XElement settings) : base(settings, "exclusion", "GUID") { }

		public object GetExclusionsIDList() { return Ids(); }
		public string GetHostIPMask(string id) { return Str(id, "HostIPMask"); }
		public int GetExclusionType(string id) { return Int(id, "Type"); }
		public void SetHostIPMask(string id, string mask) { Set(id, "HostIPMask", mask); }
		public void SetExclusionType(string id, int type) { Set(id, "Type", type); }
		public void AddEntry(string mask, int type) { Add(new XAttribute("HostIPMask", mask), new XAttribute("Type", type)); }
		public void RemoveEntry(string id) { Remove(id); }
	}

	// A working copy of the server's scripts, stored by SaveChanges.
	public class CServerScriptsClass : CEntryList
	{
		public enum EXECUTION_START_TYPE { AUTOMATIC = 0, MANUAL = 1 }

		public CServerScriptsClass() : base(Store.Copy(r => r.Element("scripts")), "script", "GUID") { }

		public object GetScriptsIDList() { return Ids(); }
		public string GetScriptName(string id) { return Str(id, "Name"); }
		public string GetScriptFileName(string id) { return Str(id, "FileName"); }
		public int GetStartType(string id) { return Int(id, "StartType"); }
		public bool GetEnableStatus(string id) { return Bool(id, "Enabled"); }
		public void SetStartType(string id, int type) { Set(id, "StartType", type); }
		public void SetEnableStatus(string id, bool enabled) { Set(id, "Enabled", enabled); }

		public void SaveChanges()
		{
			XElement copy = new XElement(E);
			Store.Change(r => r.Element("scripts").ReplaceWith(copy));
		}
	}

	// The machine's certificate stores ("MY", "ROOT").
	public class CCertificateHelperClass
	{
		XElement certs;

		public bool Open(string storeName)
		{
			certs = Store.Copy(r => r.Element("certificates").Elements("store").FirstOrDefault(s => (string)s.Attribute("Name") == storeName));
			return certs != null;
		}

		public object GetHashIDs() { return Store.List(certs.Elements("cert"), "HashID"); }

		public string GetCertificateName(string hashID)
		{
			return certs.Elements("cert").Where(c => (string)c.Attribute("HashID") == hashID).Select(c => (string)c.Attribute("Name")).FirstOrDefault() ?? "";
		}
	}
}
