/*
 * Runs FtpClient against a scripted server that answers each command with a canned reply, and
 * against the local server on port 21 for the resume case. Every FtpClientError message goes into
 * _errors, so each test can assert exactly which errors, if any, were raised. Dispose removes the
 * temp file and its .swp partner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ftp;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>The FTP client's reply and PASV parsing, and its resume branch.</summary>
	public class FtpClientTests : IDisposable
	{
		readonly string _file = Path.GetTempFileName();
		readonly List<string> _errors = new List<string>();

		public void Dispose() { File.Delete(_file); File.Delete(_file + ".swp"); }

		FtpClient Client(string server, int port)
		{
			// Port 21 selects the local server and its account; any other port is a scripted
			// server, whose PASS reply is always 230.
			FtpClient client = port == 21 ? new FtpClient(server, "modtoaster", "toaster2", 2) : new FtpClient(server, "u", "p", 5000, port);
			client.FtpClientError += (s, e) => _errors.Add(e.ErrorMsg);
			return client;
		}

		static ScriptedFtpServer Scripted()
		{
			ScriptedFtpServer server = new ScriptedFtpServer();
			server.Replies["USER"] = "331 password please\r\n";
			server.Replies["PASS"] = "230 logged in\r\n";
			server.Replies["CWD"] = "250 ok\r\n";
			server.Replies["PWD"] = "257 \"/mods\" is current\r\n";
			server.Replies["TYPE"] = "200 binary\r\n";
			server.Replies["SIZE"] = "213 5\r\n";
			server.Replies["QUIT"] = "221 bye\r\n";
			return server;
		}

		[Fact]
		public void MultiLineGreetingSplitAcrossReadsAndQuotedWorkingFolderAreRead()
		{
			using (ScriptedFtpServer server = Scripted())
			{
				// The 220- continuation lines arrive in two reads and end only at the line
				// starting "220 ", so the client has to keep reading across chunks; PWD's quoted
				// path then becomes RemotePath.
				server.Greeting = new[] { "220-Welcome\r\n", "220-to the mods\r\n220 ready\r\n" };
				FtpClient client = Client("127.0.0.1", server.Port);
				client.RemotePath = "mods";
				Assert.Equal(0, client.Login());
				Assert.Equal("/mods", client.RemotePath);
				Assert.Empty(_errors);
			}
		}

		[Fact]
		public void TransferReplyThatComesWithItsStartReplyDoesNotFailTheDownload()
		{
			using (ScriptedFtpServer server = Scripted())
			{
				// The 150 start and the 226 completion come in one reply, so the client must not
				// then wait for a separate 226.
				server.Replies["RETR"] = "150 sending\r\n226 done\r\n";
				server.Data = Encoding.ASCII.GetBytes("hello");
				Assert.Equal(5, Client("127.0.0.1", server.Port).Download("mods\\a.big", _file, false));
				Assert.Empty(_errors);
				Assert.Equal("hello", File.ReadAllText(_file));
			}
		}

		[Fact]
		public void MalformedPassiveReplyEndsInTheDataSocketError()
		{
			using (ScriptedFtpServer server = Scripted())
			{
				// 300 lies outside a byte's 0 to 255 range, so no data port can be built from this
				// reply; the client raises exactly one error and never sends RETR.
				server.Replies["PASV"] = "227 Entering Passive Mode (127,0,0,1,300,5)\r\n";
				Client("127.0.0.1", server.Port).Download("mods\\a.big", _file, false);
				Assert.Equal(new[] { "Faild to create data socket\nFailed to create data socket" }, _errors);
				Assert.DoesNotContain("RETR", string.Join(" ", server.Commands));
			}
		}

		[Fact]
		public void ResumeContinuesThePartialFileAndNoResumeStartsOver()
		{
			byte[] whole = File.ReadAllBytes(Installed.Standins + "/ftp/ModToaster Generals MODS/shockwave.zip");
			// A five-byte .swp partial file is written first; with resume on, the download keeps
			// those bytes and continues from offset 5, so the length matches the server's copy
			// while the first five bytes stay X.
			File.WriteAllText(_file + ".swp", "XXXXX");
			Client("127.0.0.1", 21).Download("ModToaster Generals MODS\\shockwave.zip", _file, true);
			byte[] resumed = File.ReadAllBytes(_file);
			Assert.Equal(whole.Length, resumed.Length);
			Assert.Equal("XXXXX", Encoding.ASCII.GetString(resumed, 0, 5));
			Assert.Equal(whole[5], resumed[5]);

			// The same partial file with resume off is discarded and the whole file is fetched
			// again.
			File.WriteAllText(_file + ".swp", "XXXXX");
			Client("127.0.0.1", 21).Download("ModToaster Generals MODS\\shockwave.zip", _file, false);
			Assert.Equal(whole, File.ReadAllBytes(_file));
			Assert.Empty(_errors);
		}
	}
}
