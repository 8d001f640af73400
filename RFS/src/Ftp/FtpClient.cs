/*
 * Drives an FTP session over one control socket and passive-mode data sockets: logging in,
 * changing folders, listing, sizing, downloading, uploading, renaming, deleting, and making or
 * removing remote folders. Results are reported through two events as well as return codes. Every
 * command goes through sendCommand, which writes one line and then reads one reply, leaving the
 * line in result and its code in resultCode for the caller to test. Because the buffer, the byte
 * count and the leftover reply text are shared fields, one instance carries out one operation at a
 * time. Operations log in on demand when loggedin is false, and cleanup resets that state so the
 * next call logs in again. The Terminate flag is polled between blocking steps so another thread
 * can stop an operation.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Text.RegularExpressions;


namespace Ftp
{

	/// <summary>
	/// Carries an error text and the file it concerns to FtpClientError listeners; it does not
	/// derive from EventArgs, and several callers pass "Unknown file" or null as the name.
	/// </summary>
	public class FtpClientErrorEventArgs
	{
		private string _errorMsg;
		private string _fileName;

		public FtpClientErrorEventArgs(string errorMsg, string fileName) 
		{  
			_errorMsg = errorMsg;
			_fileName = fileName;
		} 

		public string ErrorMsg
		{
			get {return _errorMsg; }
		}

		public string FileName
		{
			get {return _fileName; }
		}
	}  

	/// <summary>
	/// Progress snapshot for FtpClientStatus listeners; reports about the connection rather than a
	/// file pass null for the name and -1 for size and position.
	/// </summary>
	public class FtpClientEventArgs : EventArgs
	{
		private FtpStatusEnum _ftpStatusEnum;
		private string _infoString;
		private string _file;
		private long _size;
		private long _position;
		private bool _success;

		public FtpClientEventArgs(FtpStatusEnum ftpStatusEnum, string infoString, string fileName, long fileSize, long downloadPosition, bool success) 
		{  
			_ftpStatusEnum = ftpStatusEnum;
			_file = fileName;
			_infoString = infoString;
			_size = fileSize;
			_position = downloadPosition;
			_success = success;
		} 

		public FtpStatusEnum FtpStatusEnum
		{
			get {return _ftpStatusEnum; }
		}
		
		public bool Success
		{
			get {return _success; }
		}

		public string InfoString
		{
			get {return _infoString; }
		}

		public string FileName
		{
			get {return _file; }
		}

		public long FileSize
		{
			get { return _size; }
		}
		
		public long DownloadPosition
		{
			get { return _position; }
		}
	}
	
	public class FtpClient
	{
		/// <summary>
		/// One buffer of this size serves the control reader, the directory listing and both
		/// transfer directions; a control read that fills it exactly keeps readLine reading.
		/// </summary>
		private static int BUFFER_SIZE = 1024;
		private static Encoding ASCII = Encoding.ASCII;

		private FtpClientStatusEvent FtpClientStatusEventListeners;
		private FtpClientErrorEvent FtpClientErrorEventListeners;
		public event FtpClientStatusEvent FtpClientStatus
		{
			add 
			{
				FtpClientStatusEventListeners += value;
			}

			remove 
			{
				FtpClientStatusEventListeners -= value;
			}
		}
		public event FtpClientErrorEvent FtpClientError
		{
			add 
			{
				FtpClientErrorEventListeners += value;
			}

			remove 
			{
				FtpClientErrorEventListeners -= value;
			}
		}
		
		/// <summary>
		/// Listeners run synchronously on the caller's thread, which for the Begin methods is a
		/// thread-pool thread; an exception thrown by a listener propagates into the operation that
		/// raised the event.
		/// </summary>
		public void FireFtpClientStatusEvent(Object sender, FtpClientEventArgs e)
		{
			if(FtpClientStatusEventListeners != null)
			{
				FtpClientStatusEventListeners(sender, e);
			}
		}
		
		public void FireFtpClientErrorEvent(Object sender, FtpClientErrorEventArgs e)
		{
			if(FtpClientErrorEventListeners != null)
			{
				FtpClientErrorEventListeners(sender, e);
			}
		}

		/// <summary>
		/// Extra Login and data-socket attempts made by Download; only the four-argument
		/// constructor sets it, so otherwise Download tries each step once.
		/// </summary>
		private int _retries;

		/// <summary>
		/// Holds the latest socket made by createDataSocket; each PASV replaces it, and callers
		/// close the socket they get back.
		/// </summary>
		private Socket _dataSocket = null;  

		/// <summary>
		/// Every receive and file read goes through this buffer, and the bytes field below keeps
		/// the count from the latest one.
		/// </summary>
		byte[] buffer = new byte[BUFFER_SIZE];
		private Socket clientSocket = null;
		/// <summary>
		/// Used only as the receive timeout of data sockets; the control socket gets no timeout in
		/// this class.
		/// </summary>
		private int timeoutMS = 60000;
		private bool verboseDebugging = false;
		private bool loggedin = false;
		private bool binMode = false;
		private bool _bTerminate = false;
		private String server = "localhost";
		private String remotePath = ".";
		private String username = "anonymous";
		private String password = "anonymous@anonymous.net";
		/// <summary>
		/// message is the reply text readLine is assembling; result is the line readResponse got
		/// back, with the reply code in its first three characters.
		/// </summary>
		private String message = null;
		private String result = null;
		// Reply text received behind the reply that readLine returned.
		private String unread = "";
		private int port = 21;
		private int bytes = 0;
		/// <summary>
		/// Keeps the previous reply's code when a reply line is three characters or shorter, since
		/// readResponse parses only longer lines.
		/// </summary>
		private int resultCode = 0; 

		public class FtpException : Exception  
		{ 

			public FtpException(string message) : base(message) {} 
			
			public FtpException(string message, Exception innerException) : base(message, innerException) {} 

		}   // End of class FtpException

		public FtpClient()
		{
		}
		
		/// <summary>
		/// Leaves timeout and port at 60000 ms and 21.
		/// </summary>
		public FtpClient(String server, String username, String password, int retries)  
		{
			this.server = server;
			this.username = username;
			this.password = password;
			_retries = retries;
		}

		/// <summary>
		/// Leaves _retries at 0, so Download makes a single attempt at each step.
		/// </summary>
		public FtpClient(String server, String username, String password, int timeoutMS, int port)   
		{
			this.server = server;
			this.username = username;
			this.password = password;
			this.timeoutMS = timeoutMS;
			this.port = port;
		}

		/// <summary>
		/// Closes the control socket without sending QUIT.
		/// </summary>
		~FtpClient()
		{
			cleanup();
		}

		public bool Terminate
		{
			get {return _bTerminate; }
			// The control socket is shut down and the session ended only when the flag was already
			// true before this assignment. A first set to true only raises the flag that Login and
			// Download poll between blocking steps.
			set
			{
				if (_bTerminate && clientSocket != null)
				{
					clientSocket.Shutdown(SocketShutdown.Both);
					cleanup();
				}
				_bTerminate = value;
			}
		}
		public bool VerboseDebugging
		{
			get {return verboseDebugging; }
			set {verboseDebugging = value; }
		}
		
		/// <summary>
		/// Port and RemotePort read and write the same field; a change only takes effect at the
		/// next Login.
		/// </summary>
		public int Port
		{
			get {return port; }
			set {port = value; }
		}

		public int Timeout
		{
			get {return timeoutMS; }
			set {timeoutMS = value; }
		}

		public string Server
		{
			get {return server; }
			set {server = value; }
		}

		public int RemotePort
		{
			get {return port; }
			set {port = value; }
		}

		/// <summary>
		/// Only stored here. Login passes it to ChangeDir after a successful login, and ChangeDir
		/// overwrites it with the folder the server reports.
		/// </summary>
		public string RemotePath
		{
			get {return remotePath; }
			set {
				remotePath = value; 
			}
		}
		
		public string Username
		{
			get {return username; }
			set {username = value; }
		}

		public string Password
		{
			get {return password; }
			set {password = value; }
		}

		public bool BinaryMode
		{
			get {return binMode; }
			set 
			{
				if (binMode == value)
					return;
				if (value)
					sendCommand("TYPE I");
				else
					sendCommand("TYPE A");

				if (resultCode != 200)	
					throw new FtpException(result.Substring(4));
				binMode = value;
				
						
				return;
			}
		}

		
		    
		/// <summary>
		/// Returns 0 on success or when interrupted, and -1, -2 or -3 when the greeting, the user
		/// name or the password is refused. It throws when the connection cannot be opened, so
		/// callers must handle both codes and exceptions.
		/// </summary>
		public int Login()
		{
			//Is this action is interrupted by user 
			if (_bTerminate)
			{
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user.", null, -1, -1, false));
				return 0;
			}
			
			FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Connecting, "Connecting to server", null, -1, -1, true));
			
			// An open session is ended with QUIT before the new socket replaces clientSocket.
			if (loggedin)  Close(); 
			
			IPAddress ipAdd = null;
			IPEndPoint ep = null;

			try
			{
				clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp); 
			
				// The first address the resolver returns is the one connected to.
				ipAdd = Dns.Resolve(server).AddressList[0];

				if (_bTerminate)
				{
					cleanup();
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
					return 0;
				}
				
				ep = new IPEndPoint(ipAdd, port);

				if (_bTerminate)
				{
					cleanup();
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
					return 0;
				}					
				
				clientSocket.Connect(ep);
			}
			catch (Exception)
			{ 
				if (clientSocket  != null)  
					clientSocket.Close();
				throw new Exception("Failed to open connection to the server in Loggin");
                        }
																				
			
			if (_bTerminate)
			{
				cleanup();
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
				return 0;
			}


			// The greeting is read here because no command has been sent yet; after this,
			// sendCommand reads each reply itself.
			readResponse();

			if (resultCode != 220)
			{		
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "Disconnecting", null, -1, -1, false));
				
				Close();
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", null, -1, -1, false));
				
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Server has refused the connection", "Unknown file"));
				return -1;
			}
	
		
			if (_bTerminate)
			{
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
				return 0;
			}


			FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Authorizing, "Verify username and password", null, -1, -1, true));
			
			sendCommand("USER " + username);

			// A 331 reply asks for a password; a 230 reply means the user is in without one, so
			// PASS is skipped below.
			if ((resultCode != 331) && (resultCode != 230))
			{
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "", null, -1, -1, false));
				
				cleanup();
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "", null, -1, -1, false));

				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("User name was not accepted", "Unknown file"));

				return -2;
			}
			
                        if (_bTerminate)
			{
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
				return 0;			
			}
			
				
			if (resultCode != 230)
			{
				
				sendCommand("PASS " + password);
				if ((resultCode != 230) && (resultCode != 202))
				{
				        FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "", null, -1, -1, false));
					
					cleanup();
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "", null, -1, -1, false));

					FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Password incorect", null));

					return -3;
				}
			}

			loggedin = true;

			// For the default "." ChangeDir returns at once without sending CWD; its return value
			// is ignored here.
			ChangeDir(remotePath); 

			return 0;
		}

		/// <summary>
		/// Runs Login on a thread-pool thread through the delegate's BeginInvoke; the callback
		/// receives the IAsyncResult, and no state object is passed.
		/// </summary>
		public IAsyncResult BeginLogin(AsyncCallback callback)
		{
			LoginCallback lc = new LoginCallback(Login); 
			return lc.BeginInvoke(callback,null);
		}
		
		public IAsyncResult BeginClose(AsyncCallback callback)
		{
			CloseCallback cc = new CloseCallback(Close);
			return cc.BeginInvoke(callback,null);
		}

		public IAsyncResult BeginDownload(string remFileName, string locFileName, bool resume, AsyncCallback callback)
		{
			DownloadFileCallback dfc = new DownloadFileCallback(Download);
			return dfc.BeginInvoke(remFileName, locFileName, resume, callback,null);
		}

		/// <summary>
		/// QUIT is sent only when a control socket exists; the socket and the login state are
		/// dropped in every case, and the result is always 0.
		/// </summary>
		public int Close()
		{
			if (clientSocket != null)  
			{
				sendCommand("QUIT");
			}
		
			cleanup();

			return 0;
		}
		
		

		/// <summary>
		/// Every path returns the remote size, or 0 when it was never read, so callers learn of
		/// success only from the Success flag of the last status event and from the error event.
		/// Each completed transfer ends with QUIT, so the next operation logs in again.
		/// </summary>
		public long Download(string remFileName, string locFileName, bool resume)
		{
				long fileSize = 0;
				int trying = _retries;
				// Expects a backslash in remFileName: "pub\data\a.bin" gives the folder "pub\data"
				// and the name "a.bin". The folder reaches the server only through Login's
				// ChangeDir, so only when this call has to log in.
				RemotePath = remFileName.Substring(0,remFileName.LastIndexOf("\\"));
				remFileName = remFileName.Substring(remFileName.LastIndexOf("\\")+1);
				locFileName += ".swp";
				
				try
				{
					if (_bTerminate)
					{
						FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Operation canceled", remFileName, fileSize, fileSize, false));
						return fileSize;
					}
					
					if (!loggedin)
					{					
						try
						{
							// With _retries = 2, Login is tried up to three times. Only exceptions
							// count as failures, so a Login that returns a refusal code ends the
							// loop, and the loggedin check below then catches it.
							while(trying >= 0)
							{
								try
								{
									Login();
                                                                        trying = -1;   
								}
								catch(Exception Ex1)
								{
									if(trying > 0)
									{
										trying--;
									}
									else
									{
										throw new Exception("Failed to loggin");
									}
								}
							}
						}
						catch(Exception ex)
						{
							FireFtpClientErrorEvent(ex.Source, new FtpClientErrorEventArgs(ex.Message, locFileName));

							return fileSize;
						}
						trying = _retries;
					}
					
					if (!loggedin)
					{
						
						
						return fileSize;
					}
					
					BinaryMode = true;

					try
					{
						fileSize = GetFileSize(remFileName);
					}
					catch (Exception ex)
					{
        	                                throw new FtpException(ex.Message);
					}
					
					
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Connected, "Connected to server", remFileName, fileSize, 0, true));

  					
					if (locFileName.Equals(""))  locFileName = remFileName;
		
					FileStream output = null;
					Socket socketToClient = null;
		
					try
					{
						while(trying >= 0)
						{
							try{
								socketToClient = createDataSocket();
								trying = -1;
							}
							catch(Exception Ex1)
							{
								if(trying > 0)
								{
									trying--;
								}
								else
								{
									throw new Exception("Failed to create data socket");
								}
							}
						}
					}
					catch(Exception Ex)
					{
						FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs ( "Faild to create data socket\n" + Ex.Message, locFileName));

						return fileSize;
					}
					trying = _retries;
					
					// Without resume, an existing temporary file is replaced. If it cannot be
					// deleted, a file-time suffix gives a new name, and the rename at the end
					// still maps that back to the wanted name by cutting at the last dot.
					if (File.Exists(locFileName))
					{
						if (!resume)
						{

							try
							{
								File.Delete(locFileName);
							}
							catch
							{
								locFileName += DateTime.Now.ToFileTime().ToString();
							}
							
							output = File.Create(locFileName);
						}
						
						else  output = File.OpenWrite(locFileName);
					}
					else output = File.Create(locFileName);
		
		
					if (	_bTerminate	)
					{
						FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "Disconnecting...", remFileName, fileSize, output.Position, false));
						socketToClient.Close();
						socketToClient = null;
						output.Close();
						output = null;
						FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", remFileName, fileSize, -1, false));
						return fileSize;
					}
										
					long startPos = 0;
					
					// The temporary file's length is the restart offset: 4096 bytes already on
					// disk sends REST 4096 and, on a 350 reply, appends from byte 4096. Any other
					// reply restarts at 0, and the stream from OpenWrite stays at position 0, so
					// the file is written over from the start.
					if (resume)
					{
						startPos = output.Length;
						sendCommand("REST " + startPos);
			
						if (resultCode != 350) startPos = 0;
						
						else  output.Seek(startPos, SeekOrigin.Begin);
					}

					// createDataSocket has already sent PASV, so RETR uses that data connection;
					// 150 or 125 means the transfer has started.
					sendCommand("RETR " + remFileName);
		
					if (resultCode != 150 && resultCode != 125)
					{
						if (output != null)
						{
							FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting,"Disconnecting...", remFileName, fileSize, startPos, false));
                                                        output.Close();
							FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", remFileName, fileSize, startPos, false));
					        }
						socketToClient.Close();
	
						FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("File: " + remFileName + " does not exist", locFileName));

						return fileSize ;
					}
					
					long curPos = output.Position;

					try
					{
						// Receive returns 0 when the server closes the data connection, which ends
						// the loop after one last zero-length write. The status event is raised
						// before each write and carries the position before that chunk. A receive
						// timeout throws into the catch below.
						do     
						{
							bytes = socketToClient.Receive(buffer, buffer.Length, 0);

							if (_bTerminate)
							{
                         					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "Disconnecting...", remFileName, fileSize, output.Position, false));

								if (socketToClient.Connected) socketToClient.Close();

								long terminatePosition = output.Position;
								output.Close();
								
								FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", remFileName, fileSize, terminatePosition, false));
							
								return fileSize;
							}				
							
							FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Transfering, "Transferring", remFileName, fileSize, curPos, true));
							output.Write(buffer, 0, bytes);
							
							curPos += bytes;
						} while (bytes > 0);   
					
					}
					catch (Exception Ex)
					{
						

						try
						{
							FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Connection was interrupted, operation failed", locFileName));
							FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "Disconnecting...", remFileName, fileSize, output.Position, false));
							
							output.Close();
							socketToClient.Close();
							FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", remFileName, fileSize, curPos, false));							
						}
						
						catch{}
						return fileSize;
					}						
					
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Disconnecting, "Disconnecting", remFileName, fileSize, output.Position, true));
					output.Close();

					if (socketToClient.Connected)  socketToClient.Close();
	
					// Once the data socket is closed, the server's transfer-complete reply is
					// read, and Close then ends the session with QUIT.
					readResponse();
					
					Close();

                                        string locFileNameTmp;

                                        try
                                        {
						// Cutting at the last dot removes ".swp", so "a.txt.swp" becomes "a.txt".
						// Any file of that name is deleted first so that File.Move can take the
						// name.
						locFileNameTmp = locFileName.Substring(0, locFileName.LastIndexOf(".")); 
                                                
                                                File.Delete(locFileNameTmp);
                                                if(File.Exists(locFileName))
                                                {
                                                    File.Move(locFileName,locFileNameTmp); 
                                                }
                                        }
                                        catch
                                        {
						// The data stays in the temporary file, and the download is not a success.
						FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", remFileName, fileSize, curPos, false));
						FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Failed to rename " + locFileName, locFileName));
						return fileSize;
                                        }

					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Disconnected", remFileName, fileSize, curPos, true));
				}
				catch (Exception ex)
				{	
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "", remFileName, fileSize, -1, false));
					FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs ("Download operation failed", remFileName));
				}

				return fileSize;
		}  // END OF DOWNLOAD
		


		/// <summary>
		/// Logs in first when needed. Returns 0 on success or interruption, -15 for null, empty or
		/// ".", -13 when CWD is refused and -14 when PWD is refused.
		/// </summary>
		public int ChangeDir(string dirName)  
		{
			if (dirName == null || dirName.Equals(".") || dirName.Length == 0)   	return -15;
			
			if (!loggedin) Login();
			
			sendCommand("CWD " + dirName);

			if (resultCode != 250)
			{
				return -13;
			}

			sendCommand("PWD");
			
			if (_bTerminate)
			{
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
				return 0;
			}
			
			if (resultCode != 257)
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Failed to set working directory", "Unknown file"));

				return -14;
			}

			// Takes the text between the first pair of quotes, so the reply 257 "/pub/data" is
			// current gives /pub/data.
			remotePath = message.Split('"')[1]; 

			return 0;
		}

		/// <summary>
		/// Any failure inside, including a failed login or a refused BinaryMode, is rethrown as a
		/// plain Exception naming the file.
		/// </summary>
		public long GetFileSize(string fileName)
		{
			long fileSize = 0;
			
			try
			{	
				if (!loggedin) Login();
				// Servers answer SIZE in binary mode only.
				BinaryMode = true;
				
				fileName = fileName.Substring(fileName.LastIndexOf("\\")+1);				
				
				if (_bTerminate)
				{
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user...", null, -1, -1, false));
					return 0;
				}
				
				// FTP commands are case-insensitive, so the lowercase command is taken as SIZE. A
				// 213 reply such as "213 10485" is parsed from its fifth character, giving 10485.
				sendCommand("size " + fileName);

				if (resultCode == 213) fileSize = Int64.Parse(result.Substring(4));
				else  throw new FtpException(result.Substring(4));
			}
			catch (Exception E)
			{
				throw new Exception("No such file " + fileName);
			}

			return fileSize;
		}

		public string[] GetFileList()
 	        {
			return GetFileList("*.*");
		}


		/// <summary>
		/// Lists the names in the current remote folder that match the mask as a Windows folder
		/// listing matches them: "*" any run of characters, "?" one character, "*.*" every name.
		/// Returns null when the server refuses the listing.
		/// </summary>
		public string[] GetFileList(string mask)
 	        {
			if (!loggedin) Login();

			Socket socketToClient = null;
			try
			{
				socketToClient = createDataSocket();
			}
			catch (Exception ex)
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Faild to create data socket\n" + ex.Message, mask));
				return null;
			}

			// The server lists the whole folder; the mask is applied here.
			sendCommand("NLST");
			if (resultCode != 150 && resultCode != 125)
			{
				socketToClient.Close();
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Failed to list " + remotePath, mask));
				return null;
			}

			// The listing is collected until the server closes the data connection; only then is
			// the closing reply read.
			string list = "";
			while ((bytes = socketToClient.Receive(buffer, buffer.Length, 0)) > 0)
			{
				list += ASCII.GetString(buffer, 0, bytes);
			}
			socketToClient.Close();
			readResponse();

			// Regex.Escape turns the mask's * and ? into \* and \?, which are then swapped for
			// ".*" and "."; so "*.txt" becomes ^.*\.txt$ and "a?c" becomes ^a.c$, and every other
			// character matches literally.
			string pattern = "^" + Regex.Escape(mask == "*.*" ? "*" : mask).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			ArrayList names = new ArrayList();
			foreach (string line in list.Split('\n'))
			{
				string name = line.TrimEnd('\r');
				if (name.Length > 0 && Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase))
				{
					names.Add(name);
				}
			}
			// An empty array means the listing worked but no name matched, unlike the null
			// returned when the listing is refused.
			return (string[])names.ToArray(typeof(string));
		}


		public int Upload(string fileName)
		{
			return Upload(fileName, false);
		}

		/// <summary>
		/// Stores a local file under its own name in the current remote folder. With resume set,
		/// it goes on from the size of the remote copy. Returns 0 on success, -4 when the local
		/// file is missing and -5 when the transfer fails.
		/// </summary>
		public int Upload(string fileName, bool resume)
		{
			if (!File.Exists(fileName))
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("File: " + fileName + " does not exist", fileName));
				return -4;
			}

			if (!loggedin) Login();

			// Only the file name is kept, so the remote copy lands in the current remote folder.
			string remFileName = Path.GetFileName(fileName);
			BinaryMode = true;

			long startPos = 0;
			if (resume)
			{
				try
				{
					// The remote size becomes the offset: a 1000-byte remote copy sends REST 1000,
					// and the local read starts at byte 1000.
					startPos = GetFileSize(remFileName);
				}
				catch
				{
					// No remote copy yet: the upload starts at the beginning.
					startPos = 0;
				}
			}

			Socket socketToClient = null;
			try
			{
				socketToClient = createDataSocket();
			}
			catch (Exception ex)
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Faild to create data socket\n" + ex.Message, fileName));
				return -5;
			}

			// REST asks the server to write from the remote size on; without a 350 reply the
			// whole file is sent again.
			if (startPos > 0)
			{
				sendCommand("REST " + startPos);
				if (resultCode != 350) startPos = 0;
			}

			sendCommand("STOR " + remFileName);
			if (resultCode != 150 && resultCode != 125)
			{
				socketToClient.Close();
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Failed to upload " + remFileName, fileName));
				return -5;
			}

			FileStream input = File.OpenRead(fileName);
			long fileSize = input.Length;
			input.Seek(startPos, SeekOrigin.Begin);
			// Each read takes up to 1024 bytes. The status event reports the local stream position
			// after each send, against the full local length.
			while ((bytes = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				if (_bTerminate)
				{
					input.Close();
					socketToClient.Close();
					// The server's reply to the broken transfer is read here so that it is not
					// taken as the answer to a later command.
					readResponse();
					FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Interrupted by user.", remFileName, fileSize, -1, false));
					return -5;
				}
				socketToClient.Send(buffer, bytes, 0);
				FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Transfering, "Transferring", remFileName, fileSize, input.Position, true));
			}
			input.Close();
			socketToClient.Close();

			// The transfer-complete reply comes once the data connection is closed.
			readResponse();
			if (resultCode != 226 && resultCode != 250)
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Failed to upload " + remFileName, fileName));
				return -5;
			}
			FireFtpClientStatusEvent(this, new FtpClientEventArgs(FtpStatusEnum.Idle, "Uploaded", remFileName, fileSize, fileSize, true));
			return 0;
		}  // END OF UPLOAD

			
		public int UploadDirectory(string path, bool recurse)
		{
			return UploadDirectory(path,recurse,"*.*");
		}
		
		/// <summary>
		/// Uploads the folder's files that match the mask into a remote folder of the same name
		/// under the current one, made when missing, and its subfolders the same way when recurse
		/// is set. Returns 0 when every file went up, else -10.
		/// </summary>
		public int UploadDirectory(string path, bool recurse, string mask)
		{
			if (!Directory.Exists(path))
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs("Folder: " + path + " does not exist", path));
				return -10;
			}

			if (!loggedin) Login();

			// Trailing separators are trimmed so that "C:\data\" gives "data" rather than an empty
			// name.
			string dirName = Path.GetFileName(path.TrimEnd('\\', '/'));
			// An existing remote folder is entered directly; otherwise it is made and then
			// entered, and failing either step returns -10 before any file is sent.
			if (ChangeDir(dirName) != 0)
			{
				if (MakeDir(dirName) != 0 || ChangeDir(dirName) != 0)
				{
					return -10;
				}
			}

			int failed = 0;
			foreach (string file in Directory.GetFiles(path, mask))
			{
				if (Upload(file, false) != 0) failed = -10;
			}
			if (recurse)
			{
				foreach (string dir in Directory.GetDirectories(path))
				{
					if (UploadDirectory(dir, true, mask) != 0) failed = -10;
				}
			}

			// Going back to the parent lets the caller's loop place sibling folders beside this
			// one.
			ChangeDir("..");
			return failed;
		}

		/// <summary>
		/// Returns 0 when the server deleted the file, else -6.
		/// </summary>
		public int DeleteFile(string fileName)
		{
			return commandAccepted("DELE " + fileName, 250, "Failed to delete " + fileName, fileName) ? 0 : -6;
		}

		/// <summary>
		/// With overwrite set, an existing file of the new name is deleted first. Returns 0 on
		/// success, else -7.
		/// </summary>
		public int RenameFile(string oldFileName, string newFileName, bool overwrite)
		{
			if (!loggedin) Login();

			if (overwrite)
			{
				// A missing target only gets a refusal, which does not matter here.
				sendCommand("DELE " + newFileName);
			}

			// The || short-circuits, so RNTO is sent only after RNFR has been answered with 350.
			if (!commandAccepted("RNFR " + oldFileName, 350, "Failed to rename " + oldFileName, oldFileName)
				|| !commandAccepted("RNTO " + newFileName, 250, "Failed to rename " + oldFileName + " to " + newFileName, oldFileName))
			{
				return -7;
			}
			return 0;
		}

		/// <summary>
		/// Returns 0 when the server made the folder, else -8.
		/// </summary>
		public int MakeDir(string dirName)
		{
			return commandAccepted("MKD " + dirName, 257, "Failed to make folder " + dirName, dirName) ? 0 : -8;
		}

		/// <summary>
		/// Returns 0 when the server removed the folder, else -9.
		/// </summary>
		public int RemoveDir(string dirName)
		{
			return commandAccepted("RMD " + dirName, 250, "Failed to remove folder " + dirName, dirName) ? 0 : -9;
		}

		/// <summary>
		/// Sends a command that needs no data connection, logging in first when needed; a reply
		/// other than the expected code is reported through the error event.
		/// </summary>
		private bool commandAccepted(string command, int expectedCode, string failure, string fileName)
		{
			if (!loggedin) Login();

			sendCommand(command);
			if (resultCode != expectedCode)
			{
				FireFtpClientErrorEvent(this, new FtpClientErrorEventArgs(failure, fileName));
				return false;
			}
			return true;
		}

		
		/// <summary>
		/// message is reset so readLine starts from the leftover text alone. A reply such as "250
		/// OK" gives resultCode 250; a line of three characters or fewer sets result to null and
		/// leaves resultCode at the previous code.
		/// </summary>
		private void readResponse()
		{
			message = "";
			
			result = readLine();

			if (result.Length > 3) resultCode = Int32.Parse(result.Substring(0, 3));
			else result = null;  
		}  

		private string readLine()
		{
			// Text that came behind the previous reply is read first. Reading continues while a
			// read fills the whole 1024-byte buffer, or until a line is complete.
			message += unread;
			unread = "";
			if (message.IndexOf('\n') < 0)
			do
			{
				bytes = clientSocket.Receive(buffer, buffer.Length, 0);	
				message += ASCII.GetString(buffer, 0, bytes); 
			} while (bytes >= buffer.Length || (bytes > 0 && message.IndexOf('\n') < 0));

			// The first final line ("ddd text") ends the reply; with none yet, the last complete
			// line is kept. What follows it, such as the 226 that a quick transfer sends right behind
			// its 150, is left for the next reply.
			string[] msgArray = message.Split('\n');
			// For "150 Opening\r\n226 Done\r\n" the split gives three parts, and the first part is
			// already final. So end is 13, unread keeps "226 Done\r\n", and the returned line is
			// "150 Opening\r", still carrying its carriage return. The scan stops before the last
			// part, which is the text after the final newline.
			int last = 0, end = msgArray[0].Length + 1;
			while (last < msgArray.Length - 2 && !(msgArray[last].Length > 3 && msgArray[last][3] == ' ')) end += msgArray[++last].Length + 1;
			unread = message.Substring(Math.Min(message.Length, end));
			message = msgArray[last];

			// A fourth character other than a space marks a multi-line reply such as "220-". The
			// next read goes on until the final "ddd " line arrives.
			if (message.Length >4 && !message.Substring(3,1).Equals(" ")) { message = ""; return readLine(); }
		
			if (verboseDebugging)
			{
				for (int i = 0; i < msgArray.Length - 1; i++)
				{
				}
			}

			return message;
		}

		/// <summary>
		/// Appends CRLF, sends the ASCII bytes and reads exactly one reply, so resultCode is
		/// current when this returns. Encoding.ASCII turns non-ASCII characters in names into '?'.
		/// </summary>
		private void sendCommand(String command)   
		{
			if (verboseDebugging)
			{
			}

			Byte[] cmdBytes = Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());
			clientSocket.Send(cmdBytes, cmdBytes.Length, 0);
			readResponse();
		}

		/// <summary>
		/// Sends PASV and connects to the port given in the 227 reply. A different reply, a missing
		/// pair of parentheses, a character other than a digit or comma, a count other than six, or
		/// a number above 255 throws FtpException.
		/// </summary>
		private Socket createDataSocket()
		{

                        sendCommand("PASV");


			if (resultCode != 227)
			{
				throw new FtpException(result.Substring(4));
			}
	
			int index1 = result.IndexOf('(');
			int index2 = result.IndexOf(')');

			if (index1 < 0 || index2 <= index1)
				throw new FtpException("Malformed PASV result: " + result);
		
			string ipData = result.Substring(index1+1, index2-index1-1);
			
			int[] parts = new int[6];
		
			int len = ipData.Length;
			int partCount = 0;
			string buf = "";
			
			for (int i = 0; i < len; i++)
			{
				char ch = char.Parse(ipData.Substring(i, 1));
		
				if (char.IsDigit(ch))
					buf += ch;
		
				else if (ch != ',')
					throw new FtpException("Malformed PASV result: " + result);
		
				// A number ends at each comma and at the last character; an empty group such as
				// ",," makes int.Parse throw.
				if (ch == ',' || i+1 == len)
				{
					if (partCount >= parts.Length)
						throw new FtpException("Malformed PASV result: " + result);

					try
					{
						parts[partCount++] = int.Parse(buf);
						buf = "";
					}
					catch (Exception ex)
					{
						throw new FtpException("Malformed PASV result (not supported?): " + result, ex);
					}
				}
			}
		
			if (partCount != parts.Length)
				throw new FtpException("Malformed PASV result: " + result);

			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i] < 0 || parts[i] > 255)
					throw new FtpException("Malformed PASV result: " + result);
			}

			// The last two numbers give the port as high*256+low, so (10,0,0,5,19,137) gives
			// 19*256+137 = 5001; the first four numbers are not used.
			int port = (parts[4] << 8) + parts[5];

			IPEndPoint ep = null;

			try
			{
				_dataSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp); 
				// The data connection goes to the host of the control connection.
				ep = new IPEndPoint(((IPEndPoint)clientSocket.RemoteEndPoint).Address, port);
				// Receive calls on this socket throw after timeoutMS without data, which ends a
				// stalled download through its catch.
				_dataSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeoutMS);
				_dataSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, 128);
				
				_dataSocket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive);
				
				_dataSocket.Connect(ep);
			}
			catch (Exception ex)
			{
				if (_dataSocket != null)
					_dataSocket.Close();
				
				throw new FtpException("Can't connect to remote server", ex);
			}
		
			return _dataSocket;
		}

		/// <summary>
		/// Leftover reply text is dropped so it cannot be read as the next session's greeting.
		/// loggedin and binMode are reset so the next operation logs in and sends TYPE again. No
		/// QUIT is sent here.
		/// </summary>
		private void cleanup()
		{
			unread = "";
			if (clientSocket != null)
			{
				clientSocket.Close(); 
				clientSocket = null;
			}
			
			loggedin = false;
			binMode = false;
		}



		/// <summary>
		/// Delegate types whose BeginInvoke the Begin methods use to run operations on the thread
		/// pool.
		/// </summary>
		public delegate int CloseCallback();
		public delegate long DownloadFileCallback(string remFileName, string locFileName, bool resume);
		public delegate int UploadFileCallback(string fileName, bool resume);
		public delegate int LoginCallback();		
	}	
}
