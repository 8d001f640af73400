/*
 * Carries read-only data for the end of an FTP task: whether it ended by disconnecting or going
 * idle, the file name, a message, the total bytes moved and a success flag, all fixed by the
 * constructor.
 */
using System;

namespace Environment
{
	public class ProgressEndEventArgs : EventArgs
	{
		private ProgressEndEnum _progress;
		private string _file;
		private string _infoString;
		private long _totalTransferd;
		private bool _success;
		public ProgressEndEventArgs(ProgressEndEnum progressEnum, string fileName, string infoString, long totalTransferd, bool success)
		{
			_progress = progressEnum;
			_file = fileName;
			_infoString = infoString;
			_totalTransferd = totalTransferd;
			_success = success;
		}

		public ProgressEndEnum ProgressEndEnum
		{			
			get
			{
				return _progress;
			}
		}
		
		public string FileName
		{			
			get
			{
				return _file;
			}
		}
		
		public string InfoString
		{
			get
			{
				return _infoString;
			}
		}
		
		/// <summary>
		/// Holds the byte count exactly as passed in; nothing here checks it against a file size.
		/// </summary>
		public long TotalTransferd
		{
			get
			{
				return _totalTransferd;
			}
		}

		public bool Success
		{			
			get
			{
				return _success;
			}
		}
	}

	/// <summary>
	/// Used ProgressEndEvent
	/// </summary>
	public enum ProgressEndEnum
	{
		/// <summary>
		/// Running a FTP disconnect
		/// </summary>
		Disconnecting,
		/// <summary>
		/// The end idle event
		/// </summary>
		Idle
	}
}
