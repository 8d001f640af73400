using System.Collections;
using Environment;

namespace Logic
{
	/// <summary>
	/// Task list
	/// </summary>
	public class cTaskList
	{


		#region Member Variables

		/// <summary>
		/// Task type for progress bar use 
		/// </summary>
		private ProgressTypeEnum _progress;
		/// <summary>
		/// List of tasks 
		/// </summary>
		private ArrayList _taskList;
		/// <summary>
		/// Resume flag :tells if need to resume download copy 
		/// </summary>
		private bool _resume;
		/// <summary>
		/// Target directory where to copy 
		/// </summary>
		private string _targetDirectory;
		#endregion

		/// <summary>
		/// Constructor with all initialization
		/// </summary>
		public cTaskList(string targetDirectory, ArrayList taskList, ProgressTypeEnum progressType, bool resumeFlag)
		{
			// Fields are assigned directly, so a null targetDirectory stays null here; only the
			// TargetDirectory setter substitutes the current directory. The list is kept as the
			// same reference the caller passed.
			_progress = progressType;
			_taskList = taskList;
			_targetDirectory = targetDirectory;
			_resume = resumeFlag;
		}
		/// <summary>
		/// Default Constructor
		/// </summary>
		public cTaskList()
		{
			_progress = ProgressTypeEnum.IniCopy;
			_taskList = new ArrayList();
			_targetDirectory = "";
			// Resume defaults to true, so a default task list resumes partial copies unless a
			// caller clears it.
			_resume = true;
		}

		#region Properties
		/// <summary>
		/// Arraylist of tasks
		/// </summary>
		public ArrayList TaskList
		{
			get { return _taskList; }
			set { _taskList = value; }
		}

		/// <summary>
		/// Resume flag, bool: enables file copy to resume if not completed
		/// </summary>
		public bool Resume
		{
			get { return _resume; }
			set { _resume = value; }
		}

		/// <summary>
		/// Task type for progress bar use 
		/// </summary>
		public ProgressTypeEnum ProgressType
		{
			get { return _progress; }
			set { _progress = value; }
		}

		/// <summary>
		/// Target directory where to copy/download the mod( also same directory where to look for local mod file)
		/// </summary>
		public string TargetDirectory
		{
			get { return _targetDirectory; }
			set
			{
				// Only null falls back to the settings' current directory; an empty string is
				// stored as is.
				if (null != value)
				{
					_targetDirectory = value;
				}
				else
				{
					_targetDirectory = Settings.Instance.CurrentDirectory;
				}
			}
		}

		#endregion

		
    
	} //End of class
} //End of namespace
