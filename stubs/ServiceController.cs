// Stand-in for System.ServiceProcess.ServiceController (Windows' service manager); a service's status
// is its <service> element in the FTP server's state file (see BMFTPRealTimeStats.cs).
using System.Linq;
using System.Xml.Linq;
using BMFTPRealTimeStats;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7 }

	public class ServiceController : ComponentModel.Component
	{
		readonly string name;

		public ServiceController(string name)
		{
			this.name = name;
		}

		XElement Service(XElement root)
		{
			XElement s = root.Elements("service").FirstOrDefault(x => (string)x.Attribute("Name") == name);
			if (s == null)
				throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
			return s;
		}

		public ServiceControllerStatus Status
		{
			get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Store.Read(r => (string)Service(r).Attribute("Status"))); }
		}

		// The FTP server comes online with the service when its settings say so.
		public void Start()
		{
			Store.Change(r =>
			{
				Service(r).SetAttributeValue("Status", ServiceControllerStatus.Running.ToString());
				r.Element("server").SetAttributeValue("StartTime", DateTime.Now);
				r.Element("server").SetAttributeValue("IsOnline", (bool?)r.Element("settings").Attribute("AutoActivateOnStartup") ?? false);
			});
		}

		// A stopped service serves nothing, so the FTP server goes offline with it.
		public void Stop()
		{
			Store.Change(r =>
			{
				Service(r).SetAttributeValue("Status", ServiceControllerStatus.Stopped.ToString());
				r.Element("server").SetAttributeValue("IsOnline", false);
			});
		}
	}
}
