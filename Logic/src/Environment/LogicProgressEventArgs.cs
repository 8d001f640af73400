/*
 * Carries the step type, the full path of the file involved and whether that step succeeded; the
 * constructor fixes all three and the properties only read them.
 */
using System;

namespace Environment
{
	/// <summary>
	/// arguments of the event of state progress
	/// </summary>
	public class LogicProgressEventArgs: EventArgs
	{
		private string _file;
		private bool _success;
		private ProgressTypeEnum _progressType;

		public LogicProgressEventArgs(ProgressTypeEnum progressType, string fileFullPath, bool success)
		{
			_progressType = progressType;
			_file = fileFullPath;
			_success = success;
		}

		public ProgressTypeEnum ProgressType
		{
			get
			{
				return _progressType;
			}
		}

		public string FileFullPath
		{
			get
			{
				return _file;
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
}
