using System;
using System.IO;
using System.Xml.Serialization;
using System.Data;
using Logic.WebReference ;
using Microsoft.Win32;

namespace Logic
{
	/// <summary>
	/// Summary description for metrics.
	/// </summary>
	public class Metrics : IDisposable
	{
		#region membervariables
		string _dataFile ;
		DataSet _metricsInfo = new DataSet();
		string _guid = "";
		#endregion

		private Metrics()
		{
			// The ModToaster key must exist: it supplies both the data file location and the GUID
			// stamped on every logged row.
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\brivivia\ModToaster");
			if (null == regKey )
			{
				throw new Exception ("ModToaster is not installed!");
			}
			else
			{
				_dataFile = regKey.GetValue("InstallPath")+@"\system.dat";
				_guid =(string)regKey.GetValue("comInterface");
				regKey.Close();

				// An empty or missing GUID is rejected because every metrics row carries it.
				if (_guid == null || _guid =="")
				{
					throw new Exception ("ModToaster installation is corrupt, please reinstall");
				}

				// Loads the existing file, or writes a fresh empty table if it cannot be read.
				ImportMetricsXML();
			}
		}

		#region Dispose(IDisposable implementation)
		public void Dispose()
		{
			try
			{
				// Writes the in-memory rows back; any write failure is swallowed so disposal never
				// throws.
				ExportMetricsXML();
			}
			catch
			{}
		}
		#endregion

		static Metrics instance = null;
		public static Metrics Instance
		{
			get
			{
				// The constructor throws when the registry key or GUID is missing, so every access
				// here can throw; callers wrap their use in try.
				if (null == instance) instance = new Metrics();
				return instance;
			}
		}

		#region Upload information to server
		/// <summary>
		/// Upload information to server
		/// </summary>
		public void ReportMetrics()
		{
			// Reload so the upload includes every entry written to disk since the last load.
			ImportMetricsXML();	//Load from disk

			MetricsService service = new MetricsService();
			// Upload comes before clearing, so if LogReport throws, the file and its entries
			// remain for the next report.
			service.LogReport(this._metricsInfo);

			// CreateTable writes an empty file, which is then deleted; the next import finds no
			// file and recreates the table.
			CreateTable();		//clears the info and recreates the schemas in the dataset

			//Finally delete the file
			System.IO.File.Delete(_dataFile);
		}
		#endregion

		#region Read/Write to file

		/// <summary>
		/// Create and initialize the schemas for the Dataset table
		/// </summary>
		private void CreateTable()
		{
			//create new set
			_metricsInfo = new DataSet();

			//Add the table
			_metricsInfo.Tables.Add("MetricsData");
			//with the columns
			_metricsInfo.Tables["MetricsData"].Columns.Add("GUID");
			// Column types must be set so that DateTime values round-trip through the schema
			// written with the file.
			_metricsInfo.Tables["MetricsData"].Columns["GUID"].DataType = typeof(string);
			_metricsInfo.Tables["MetricsData"].Columns.Add("DateTime");
			_metricsInfo.Tables["MetricsData"].Columns["DateTime"].DataType = typeof(System.DateTime);
			_metricsInfo.Tables["MetricsData"].Columns.Add("Region");
			_metricsInfo.Tables["MetricsData"].Columns["Region"].DataType = typeof(string);
			_metricsInfo.Tables["MetricsData"].Columns.Add("UserAction");
			_metricsInfo.Tables["MetricsData"].Columns["UserAction"].DataType = typeof(string);
			_metricsInfo.Tables["MetricsData"].Columns.Add("ModName");
			_metricsInfo.Tables["MetricsData"].Columns["ModName"].DataType = typeof(string);
			_metricsInfo.Tables["MetricsData"].Columns.Add("Description");
			_metricsInfo.Tables["MetricsData"].Columns["Description"].DataType = typeof(string);

			//save to file
			ExportMetricsXML();
		}
		/// <summary>
		/// Load the DataSet with the file contents
		/// if failure to read then recreate the file and schema
		/// </summary>
		private void ImportMetricsXML()
		{
			_metricsInfo = new DataSet();
			try
			{
				// ReadSchema relies on the schema that ExportMetricsXML writes. Any read error,
				// such as a missing or unreadable file, discards the contents and starts an empty
				// table.
				_metricsInfo.ReadXml(_dataFile, XmlReadMode.ReadSchema);
			}
			catch
			{
				//Create a file with current info
				CreateTable();
			}
		}

		/// <summary>
		/// Save the DataSet in the disk in a XML form
		/// </summary>
		private void ExportMetricsXML()
		{
              
			// The whole file is overwritten on each call.
			_metricsInfo.WriteXml(_dataFile, XmlWriteMode.WriteSchema);
		}
		#endregion

		#region Log entries

		/// <summary>
		/// Add a record limited for testing only !!!
		/// use AddLogEntry(string description,string modName,string action) to record user actions
		/// </summary>
		/// <param name="description">description of the info being recorded</param>
		public void AddLogEntry(string description)
		{
		}


		/// <summary>
		/// Add a record in the metrics data  
		/// </summary>
		/// <param name="description">description of the info being recorded</param>
		/// <param name="modName">Affected modName</param>
		/// <param name="action">play,install,import,export actions ( also 'query' for internal use)</param>
		public void AddLogEntry(string description, string modName,string action)
		{
			// Reload first so this entry is appended to what is on disk. Each entry is a full
			// read, modify and write of the file.
			ImportMetricsXML();
            
			//Create new record and add it to the table
			DataRow record = _metricsInfo.Tables["MetricsData"].NewRow();
			record["GUID"] = _guid;
			record["DateTime"] = DateTime.Now;
			record["UserAction"] = action; 
			record["ModName"] = modName;
			record["Description"] = description;
			// Region holds the standard time zone name, not a locale.
			record["Region"] = System.TimeZone.CurrentTimeZone.StandardName;
			_metricsInfo.Tables["MetricsData"].Rows.Add(record);

			ExportMetricsXML();
		}
		#endregion
    
	} //End of class
} //End of namespace
