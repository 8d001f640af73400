using System;

namespace Ftp
{
	// Delegate for FtpClient
	public delegate void FtpClientStatusEvent(object sender,FtpClientEventArgs e);
	// Delegate for FtpClient
	public delegate void FtpClientErrorEvent(object sender,FtpClientErrorEventArgs e);

	// Enumerations
	public enum FtpStatusEnum
	{
		/// <summary>
		/// The FTP adapter reports Idle as an end-of-work event, so a client returning to Idle
		/// after a transfer signals that no more progress follows.
		/// </summary>
		Idle        = 0x0000,	// Idle
		Connecting  = 0x0001,	// Client is trying to connect
		Authorizing = 0x0002,	// Client is trying to send user,passwd
		Connected   = 0x0003,	// Client is connected and authorized
		Transfering = 0x0004, // Transfering	progress
		/// <summary>
		/// The FTP adapter reports this state as a finished download.
		/// </summary>
		Disconnecting=0x0005,
	}
}
