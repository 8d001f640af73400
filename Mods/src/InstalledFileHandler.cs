using System;
using System.Collections;
using System.Data;
using System.IO;

namespace Mods {
    //Handles all operations involving writing to or reading from the installed_mods xml file
    public class InstalledFileHandler {

        //Private members.
        ArrayList _installedModList;
        string _filePath;

        #region Constructor

        /// <summary>
        /// Import runs at once, so a broken installed file makes construction throw.
        /// </summary>
        public InstalledFileHandler(string filePath) {

            //Initialize path.
            _filePath = filePath;
            Import();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// If only the swap file is left, it is taken as the main file when it parses as XML with a
        /// schema; otherwise an empty file is written.
        /// </summary>
        public void Import() {
            
            //No installed file exist
            if (!File.Exists(_filePath)) {

                //Check if only swap file exist, then name .swp to main file
                if (File.Exists(_filePath + ".swp") && ModsControl.IsXMLLegalFile(_filePath + ".swp")) {
                    File.Move(_filePath + ".swp", _filePath);
                } else {
                    Export();
                }
            }

            //Create a new dataset.
            DataSet dataSet = new DataSet();
            _installedModList = new ArrayList();
            
            try {

                //Read in xml file into dataset.
                dataSet.ReadXml(_filePath, XmlReadMode.ReadSchema);

                //Access each table's Rows.
                foreach (DataTable dataTable in dataSet.Tables) {

                    //Get files list
                    ArrayList files = new ArrayList();

                    //Get all files in table
                    foreach (DataRow row in dataTable.Rows) {
                        // Only the first column of each row is read as a file name.
                        files.Add((string)row.ItemArray[0]);
                    }

                    //Install that node to list
                    InstalledNode installedNode = new InstalledNode(dataTable.TableName, files);
                    _installedModList.Add(installedNode);
                }
            } catch (System.Exception e) {
                // Unlike the index file, a broken installed file is left as it is so the record of
                // installed files is not lost.
                throw new System.Exception("Invalid installed file! \n" + e.Message); //Throw error, dont overwrite
            }
        }

        /// <summary>
        /// Writes to a .swp file first and replaces the main file only after the swap file reads
        /// back, so a failed write never leaves the main file half written.
        /// </summary>
        public void Export() {
            DataSet dataSet = new DataSet();

            //Right file on each mod node
            if (_installedModList != null) {
                foreach (InstalledNode node in _installedModList) {

                    //Create table
                    DataTable dataTable = new DataTable(node.Name);

                    //Add a column named Filename
                    dataTable.Columns.Add("filename");

                    //Add file collumns
                    string[] files = node.Files;
                    string[] data = new string[1];
                    for (int i = 0; i < files.Length; i++) {
                        data[0] = files[i];
                        dataTable.Rows.Add(data);
                    }

                    dataSet.Tables.Add(dataTable);
                }
            }

            try {

                //Always make N.swp file
                dataSet.WriteXml(_filePath + ".swp", XmlWriteMode.WriteSchema);

                //On success write, delete and overwrite current file with new file
                if (ModsControl.IsXMLLegalFile(_filePath + ".swp")) {
                    // Between this delete and the move only the swap file exists, which is the
                    // case Import recovers from.
                    File.Delete(_filePath);
                    File.Move(_filePath + ".swp", _filePath);
                }
            } catch (System.Exception e) {
                throw new System.Exception("No installed file is set! \n" + e.Message);
            }
        }

        /// <summary>
        /// Adds to the list in memory only; the caller has to Export to save it.
        /// </summary>
        public void notifyAdd(InstalledNode _in) {

            //If mod with that name exist, return error
            try {    
                if (modConflictExist(_in)) {
                    throw new System.Exception(_in.Name + " exists");
                } 
                //If file with that name exist, return error
                else if (filesConflictExist(_in)) {
                    throw new System.Exception("One of the files exists");
                } 
            } catch (System.Exception e) { 
                throw new System.Exception(e.Message);
            }

            // Reached only when neither the name nor any file clashes with an installed mod.
            _installedModList.Add(_in);

        } //End of notifyAdd() method

        public bool modConflictExist(InstalledNode mod) {

            //Check if mod exist in current mods, return true and error if so
            foreach (InstalledNode node in _installedModList) { 
                
                if (mod.Name == node.Name) {
                    return true;
                }
            }

            //No errors found
            return false;
                         
        } //End of modConflictExist() method

        /// <summary>
        /// Compares every file of every installed mod with every file of the new one, with exact,
        /// case-sensitive matches.
        /// </summary>
        public bool filesConflictExist(InstalledNode mod) {

            //Check for file conflicts
            foreach (InstalledNode node in _installedModList) {
                foreach (string fileA in node.Files) {
                    foreach (string fileB in mod.Files) {
                        if (fileB == fileA) {
                            return true;
                        }
                    }
                }
            }

            //No errors found
            return false;     

        } //End of filesConflictExist() method

        public void notifyRemove(string modName) {

            //No mods installed, return
            if (_installedModList == null) {
                return;
            }

            //Search and remove mod
            for (int i = 0; i < _installedModList.Count; i++) {
                if (((InstalledNode)_installedModList[i]).Name == modName) {
                    _installedModList.RemoveAt(i);

                    Export();
                    return;
                }
            }
        } //End of notifyRemove()

        #endregion Public methods

        #region Properties

        public string[] InstalledModList {
            get {

                //None installed.
                if (_installedModList == null) {
                    return new string[] { };
                }

                //Get list
                string[] modList = new string[_installedModList.Count];
                int i = 0;
                foreach (InstalledNode node in _installedModList) {
                    modList[i++] = node.Name;
                }

                //Return list
                return modList;
            }
        }

        /// <summary>
        /// Returns the stored node itself, so changes to it show up in the next Export.
        /// </summary>
        public InstalledNode GetInstalledMod(string modName) {
            foreach (InstalledNode node in _installedModList) {
                if (node.Name == modName) {
                    return node;
                }
            }

            return null; //Not installed
        }

        /// <summary>
        /// Exposes the live list; adding or removing through it skips the conflict checks.
        /// </summary>
        public ArrayList InstalledModListAsArrayList {
            get {
                //Get list
                return _installedModList;
            }
        }


        #endregion Properties
    }
}
