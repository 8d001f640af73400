/*
 * Carries read-only data for a folder step: which step ran, a message and whether it succeeded,
 * all fixed once by the constructor.
 */
using System;

namespace Environment
{
	public class ProgressCreationEventArgs : EventArgs
	{
		private ProgressCreationEnum _progressCreationEnum;
		private string _infoString;
		private bool _success;
		
		/// <summary>
		/// Nothing is validated, so infoString may be null and progress may be any cast value of
		/// the enum.
		/// </summary>
		public ProgressCreationEventArgs(ProgressCreationEnum progress,string infoString,bool success)
		{
			_progressCreationEnum = progress;
			_infoString = infoString;
			_success = success;
		}
		
		public ProgressCreationEnum ProgressCreation
		{			
			get
			{
				return _progressCreationEnum;
			}
			
		}
		
		public string InfoString
		{
			get
			{
				return _infoString;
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
	/// Used to specify which create progress it is refering to
	/// </summary>
	public enum ProgressCreationEnum
	{
		/// <summary>
		/// The check folder progress
		/// </summary>
		Check,
		/// <summary>
		/// Creation of a folder progress
		/// </summary>
		Assign,
	}
}
