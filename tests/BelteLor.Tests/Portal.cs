using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using BelteLor.Data;
using Melrotia.Localization;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelteLor.Tests
{
	// Starts the portal replacement on a free loopback port and points the app's web requests at it,
	// as http_proxy does for the app's process.
	public class Portal : IDisposable
	{
		public static readonly string Root = FindRoot();
		Process mServer;

		public int Port { get; private set; }

		// The replacement's console lines ("POST list/group name asc -> 200", ...).
		public readonly List<string> Log = new List<string>();

		public Portal() : this(null) { }

		internal Portal(string androidVersion)
		{
			Port = FreePort();
			string dll = Path.Combine(Root, "stubs/PortalServer/bin/Debug/net10.0/PortalServer.dll");
			var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{Port}" + (androidVersion == null ? "" : " --android-version " + androidVersion)) { UseShellExecute = false, RedirectStandardOutput = true };
			mServer = Process.Start(info);
			mServer.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.Add(e.Data); };
			mServer.BeginOutputReadLine();
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
			for (int i = 0; ; i++)
			{
				try
				{
					using (new TcpClient("127.0.0.1", Port)) break;
				}
				catch (SocketException) when (i < 200)
				{
					Thread.Sleep(100);
				}
			}
		}

		// The data layer as the app's start sets it up: texts, and a fresh database in a temp folder.
		public static DataManager Data()
		{
			using (var texts = File.OpenRead(Path.Combine(Root, "src/BelteLor/Assets/Texts.xml")))
				TextManager.Current = new TextManager(texts);
			DataManager.Instance.InitializeAndroid(Path.Combine(NewDir(), "beltelor.db"));
			return DataManager.Instance;
		}

		// The app on a new device (or on the device folder of an earlier run), launched as its icon is tapped.
		public Phone Launch(string dir = null)
		{
			var phone = new Phone(Path.Combine(Root, "src/BelteLor/bin/Debug/net48/BelteLor.dll"), dir ?? NewDir());
			phone.Start();
			return phone;
		}

		public Phone LoggedIn(string username, string password)
		{
			var phone = Launch();
			phone.Do("type editUsername " + username);
			phone.Do("type editPassword " + password);
			phone.Do("tap btnLogin");
			return phone;
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		// Runs the action with the network down: requests go to a loopback port where nothing listens.
		public static void Offline(Action action)
		{
			var proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
			try
			{
				action();
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
			}
		}

		// A proxy in front of the portal that passes on each request but holds its answer back after the first
		// `pass` bytes until `release` is set (or ten seconds have passed), as a stalled network does.
		static WebProxy Stalling(int port, WaitHandle release, int pass)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			void Pipe(Stream from, Stream to) { try { from.CopyTo(to); } catch (Exception) { } }
			new Thread(() =>
			{
				for (; ; )
				{
					var client = listener.AcceptTcpClient();
					new Thread(() =>
					{
						try
						{
							using (client)
							using (var portal = new TcpClient("127.0.0.1", port))
							{
								new Thread(() => Pipe(client.GetStream(), portal.GetStream())) { IsBackground = true }.Start();
								var buf = new byte[pass];
								client.GetStream().Write(buf, 0, pass == 0 ? 0 : portal.GetStream().Read(buf, 0, pass));
								release.WaitOne(10000);
								Pipe(portal.GetStream(), client.GetStream());
							}
						}
						catch (Exception) { }
					}) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
			return new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		}

		// Runs `held` with the portal's answers held back (after their first `pass` bytes), then `meanwhile` with
		// new requests going straight to the portal while the held answers still wait, and then lets them through.
		public void Stalled(Action held, Action meanwhile = null, int pass = 0)
		{
			var proxy = WebRequest.DefaultWebProxy;
			var release = new ManualResetEvent(false);
			try
			{
				WebRequest.DefaultWebProxy = Stalling(Port, release, pass);
				held();
				WebRequest.DefaultWebProxy = proxy;
				meanwhile?.Invoke();
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
				release.Set();
			}
		}

		// The row of a list on the screen that shows the text, and the whole printed row N.
		public static int Row(string screen, string text)
		{
			var m = Regex.Match(screen, @"\[(\d+)\][^\n]*""" + Regex.Escape(text) + @"""");
			Assert.True(m.Success, text + " is not on the screen:\n" + screen);
			return int.Parse(m.Groups[1].Value);
		}

		public static string RowOf(string screen, int n) => Regex.Match(screen, @"\[" + n + @"\] [^\n]*").Value;

		// The screen once it shows the text, or after 15 seconds.
		public static string Until(Phone phone, string text)
		{
			string screen = phone.Screen();
			for (int i = 0; i < 150 && !screen.Contains(text); i++)
			{
				screen = phone.Do("wait 100");
			}
			return screen;
		}

		// The titles of a channel or media list's rows, top to bottom.
		public static string[] Titles(string screen) => Regex.Matches(screen, @"txtTopicTitle TextView ""([^""]*)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

		public static string Text(string nameSpace, string key)
		{
			return TextManager.Current.Get(nameSpace, key);
		}

		static string NewDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "beltelor-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "BelteLor.sln")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}

		public void Dispose()
		{
			try { mServer.Kill(); } catch (InvalidOperationException) { }
			mServer.WaitForExit();
		}
	}
}
