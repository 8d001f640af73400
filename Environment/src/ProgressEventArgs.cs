/*
 * Carries read-only data for one transfer progress update: direction, file name, message, bytes
 * moved so far, total file size and a success flag. Nothing checks that Size stays within
 * TotalSize.
 */
using System;

namespace Environment
{
	public class ProgressEventArgs : EventArgs
	{
		private ProgressEnum _prog;
		private string _file;
		private string _infoString;
		private long _size; // total bytes transfered
		private long _total; // total file size
		private bool _success;
		
		public ProgressEventArgs(ProgressEnum progress, string fileName,string infoString,long size, long totalSize,bool success)
		{
			_prog = progress;
			_file = fileName;
			_infoString = infoString;
			_size = size;
			_total = totalSize;
			_success = success;
		}
		
		public ProgressEnum ProgressEnum 
		{
			get
			{
				return _prog;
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
		/// With TotalSize 2048 and Size 512, a handler would show 25 percent; a TotalSize of zero
		/// has to be handled before dividing.
		/// </summary>
		public long Size
		{
			get
			{
				return _size;
			}
		}
		
		public long TotalSize
		{
			get
			{
				return _total;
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
	/// Used to specify which progress value we are refering to
	/// </summary>
	public enum ProgressEnum
	{
		/// <summary>
		/// When sending data to the network ( import, export)
		/// </summary>
		Sent,
		/// <summary>
		/// When receiving data from the network ( download)
		/// </summary>
		Received
	}
}
