// Stand-in for System.ServiceProcess.ServiceController, which Mono does not implement on Linux:
// the services are the entries of a service table of its own, an XML file named by the
// SERVICE_TABLE environment variable (services.xml beside this assembly when unset). Start runs
// a service's command and keeps its process id in the table, Stop ends that process, and Status
// asks whether it still runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		Running = 4
	}

	public class TimeoutException : SystemException
	{
		public TimeoutException(string message) : base(message)
		{
		}
	}

	public class ServiceController
	{
		private readonly string myName;

		public ServiceController(string name)
		{
			myName = name;
		}

		public string ServiceName
		{
			get { return myName; }
		}

		public static ServiceController[] GetServices()
		{
			List<ServiceController> services = new List<ServiceController>();
			foreach(XmlElement service in Load().SelectNodes("services/service"))
				services.Add(new ServiceController(service.GetAttribute("name")));
			return services.ToArray();
		}

		public ServiceControllerStatus Status
		{
			get
			{
				string pid = Entry(Load()).GetAttribute("pid");
				return pid != "" && IsRunning(Int32.Parse(pid)) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
			}
		}

		public void Start()
		{
			XmlDocument table = Load();
			XmlElement service = Entry(table);
			if(Status == ServiceControllerStatus.Running)
				throw new InvalidOperationException("Service " + myName + " is already running.");
			ProcessStartInfo start = new ProcessStartInfo(service.GetAttribute("command"), service.GetAttribute("arguments"));
			start.UseShellExecute = false;
			service.SetAttribute("pid", Process.Start(start).Id.ToString());
			table.Save(TablePath);
		}

		public void Stop()
		{
			XmlDocument table = Load();
			XmlElement service = Entry(table);
			if(Status != ServiceControllerStatus.Running)
				throw new InvalidOperationException("Service " + myName + " is not running.");
			Process process = Process.GetProcessById(Int32.Parse(service.GetAttribute("pid")));
			process.Kill();
			service.SetAttribute("pid", "");
			table.Save(TablePath);
		}

		public void WaitForStatus(ServiceControllerStatus desired, TimeSpan timeout)
		{
			DateTime end = DateTime.Now + timeout;
			while(Status != desired)
			{
				if(DateTime.Now > end)
					throw new TimeoutException("Time out has expired and the operation has not been completed.");
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// A process runs while /proc knows it and it is no zombie.
		/// </summary>
		private static bool IsRunning(int pid)
		{
			string stat = "/proc/" + pid + "/stat";
			if(!File.Exists(stat))
				return false;
			string text = File.ReadAllText(stat);
			return text.Substring(text.LastIndexOf(')') + 2, 1) != "Z";
		}

		private static string TablePath
		{
			get
			{
				return Environment.GetEnvironmentVariable("SERVICE_TABLE")
					?? Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "services.xml");
			}
		}

		private static XmlDocument Load()
		{
			XmlDocument table = new XmlDocument();
			table.Load(TablePath);
			return table;
		}

		private XmlElement Entry(XmlDocument table)
		{
			foreach(XmlElement service in table.SelectNodes("services/service"))
				if(service.GetAttribute("name") == myName)
					return service;
			throw new InvalidOperationException("Service " + myName + " was not found on this computer.");
		}
	}
}
