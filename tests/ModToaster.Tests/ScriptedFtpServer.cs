using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ModToaster.Tests
{
	/// <summary>
	/// A one-connection FTP peer on loopback that answers each command from a script (command word
	/// to raw reply text), for replies that the real server never sends in that shape. RETR sends
	/// its reply text first, then Data on the passive data connection.
	/// </summary>
	public class ScriptedFtpServer : IDisposable
	{
		readonly TcpListener _control = new TcpListener(IPAddress.Loopback, 0);
		readonly TcpListener _data = new TcpListener(IPAddress.Loopback, 0);
		public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();
		public string[] Greeting = { "220 ready\r\n" };
		public byte[] Data = new byte[0];
		public readonly List<string> Commands = new List<string>();

		public ScriptedFtpServer()
		{
			_control.Start();
			_data.Start();
			int port = DataPort;
			Replies["PASV"] = "227 Entering Passive Mode (127,0,0,1," + (port >> 8) + "," + (port & 255) + ")\r\n";
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port { get { return ((IPEndPoint)_control.LocalEndpoint).Port; } }
		int DataPort { get { return ((IPEndPoint)_data.LocalEndpoint).Port; } }

		void Serve()
		{
			try
			{
				using (Socket s = _control.AcceptSocket())
				{
					foreach (string part in Greeting)
					{
						s.Send(Encoding.ASCII.GetBytes(part));
						Thread.Sleep(100);
					}
					byte[] buffer = new byte[1024];
					string pending = "";
					int n;
					while ((n = s.Receive(buffer)) > 0)
					{
						pending += Encoding.ASCII.GetString(buffer, 0, n);
						int nl;
						while ((nl = pending.IndexOf("\r\n")) >= 0)
						{
							string command = pending.Substring(0, nl);
							pending = pending.Substring(nl + 2);
							lock (Commands) Commands.Add(command);
							string word = command.Split(' ')[0].ToUpper();
							string reply;
							if (!Replies.TryGetValue(word, out reply))
								reply = "502 not scripted\r\n";
							s.Send(Encoding.ASCII.GetBytes(reply));
							if (word == "RETR")
								using (Socket d = _data.AcceptSocket())
									d.Send(Data);
						}
					}
				}
			}
			catch (SocketException) { }
		}

		public void Dispose()
		{
			_control.Stop();
			_data.Stop();
		}
	}
}
