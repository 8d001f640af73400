using System;
using System.Collections;
using System.Data;
using System.IO;

namespace Mods {

    //Handles all operations involving writing to or reading from the Mods xml file
    public class IndexFileHandler {

        //Private members
        const int columnIndex_ModZipFile = 0;
        const int columnIndex_ModUrl = 1;
        string _filePath;
        ArrayList _indexModList;

        #region Constructor

        /// <summary>
        /// Passing true writes an empty file first, because _indexModList is still null here, so
        /// any existing index is wiped before Import reads it back.
        /// </summary>
        public IndexFileHandler(string filePath, bool overwriteExistingFile) {

            //Initialize path
            _filePath = filePath;

            //Overwrite file if asked, else will just import since
            //Import() will make a new file if no exsiting file found
            if (overwriteExistingFile) {
                Export();
            }

            Import();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Rebuilds the list from the file; a missing file is first created empty so ReadXml has
        /// something to read.
        /// </summary>
        public void Import() {
            if (!File.Exists(_filePath)) {
                Export();
            }

            //Create a new dataset
            DataSet dataSet = new DataSet();
            // The list read so far replaces the held one only once the whole file was read.
            ArrayList indexModList = new ArrayList();

            try {

                //Read in xml file into dataset
                dataSet.ReadXml(_filePath, XmlReadMode.ReadSchema);
                IndexNode node;

                //Access each table's Rows.
                foreach (DataTable dataTable in dataSet.Tables) {
                    // Each mod is stored as its own table named after the mod, and only the first
                    // row is read, so a table with no rows throws and lands in the catch below.
                    node = new IndexNode(dataTable.TableName,
                        dataTable.Rows[0].ItemArray[columnIndex_ModZipFile].ToString(), 
                        dataTable.Rows[0].ItemArray[columnIndex_ModUrl].ToString());
                    indexModList.Add(node);
                }
                _indexModList = indexModList;
            } catch (System.Exception e) {
                // On a bad file the list held before is written back, and an empty one when none
                // was held yet, before rethrowing.
                Export();
                throw new System.Exception("Invalid index file! \n Error: " + e.Message);
            }
        }

        /// <summary>
        /// Writes one table per node with a single row of filename and url, matching the column
        /// order Import reads back by index.
        /// </summary>
        public void Export() {
            DataSet dataSet = new DataSet();

            // Null only before the first Import, which gives an empty file with just a schema.
            if (_indexModList != null) {
                foreach (IndexNode node in _indexModList) {
                    DataTable dataTable = new DataTable(node.Name);
                    dataTable.Columns.Add("filename");
                    dataTable.Columns.Add("url");
                    string[] data = { node.ZipFileName, node.URL };
                    dataTable.Rows.Add(data);
                    dataSet.Tables.Add(dataTable);
                }
            }

            try {
                dataSet.WriteXml(_filePath, XmlWriteMode.WriteSchema);
            } catch {
                throw new System.Exception("Can't create index file!");
            }

        } //End of Export()

        #endregion Public Methods

        #region Mod Handling methods

        /// <summary>
        /// Rejects a node whose display name or zip name matches any existing entry, so both stay
        /// unique, then saves at once.
        /// </summary>
        public void Add(IndexNode newNode) {

            //Check if any mods is entered
            if (_indexModList == null) {
                _indexModList = new ArrayList();
            }

            //For each mod check name.
            foreach (IndexNode node in _indexModList) {
                
                //This mod exists.
                if (node.Name == newNode.Name || node.ZipFileName == newNode.ZipFileName) {
                    throw new System.Exception(node.Name + " already exist!");
                }
            }

            //Else add new node.
            _indexModList.Add(newNode);

            //Automatically update file
            Export();

        } //End of Add

        /// <summary>
        /// Removes only the first match and, unlike Add, does not write the file; Export must be
        /// called to keep the change.
        /// </summary>
        public void RemoveByModName(string removeModName) {

            //If error or no mod exists, return
            if (_indexModList == null) { 
                return;
            }

            for (int i = 0; i < _indexModList.Count; i++) {
                if (((IndexNode)_indexModList[i]).Name == removeModName) {
                    _indexModList.RemoveAt(i);
                    return;
                }
            }
        } //End of RemoveByModName()

        /// <summary>
        /// Same as RemoveByModName but matched on zip name; the file is not rewritten here either.
        /// </summary>
        public void RemoveByZipName(string removeZipName) {

            //If error or no mod exists, return
            if (_indexModList == null) {
                return;
            }

            for (int i = 0; i < _indexModList.Count; i++) {
                if (((IndexNode)_indexModList[i]).ZipFileName == removeZipName) {
                    _indexModList.RemoveAt(i);
                    return;
                }
            }
        } //End of RemoveByZipName()

        #endregion Mod handle methods

        #region Properties

        public string[] IndexModList {
            get {

                //Check if any mods is entered
                if (_indexModList == null) {
                    return new string[] { };
                }

                //Get list
                string[] modList = new string[_indexModList.Count];
                for (int i = 0; i < _indexModList.Count; i++) {
                    modList[i] = ((IndexNode)_indexModList[i]).Name;
                }

                //Return list
                return modList;
            }
        }

        /// <summary>
        /// Returns new node objects, so edits to them do not reach the stored list.
        /// </summary>
        public IndexNode[] IndexNodes {
            get {

                //Check if any mods is entered
                if (_indexModList == null) {
                    return new IndexNode[] { };
                }

                //Get list
                IndexNode[] nodeList = new IndexNode[_indexModList.Count];
                    
                for (int i = 0; i < _indexModList.Count; i++) {
                    string name = (_indexModList[i] as IndexNode).Name;
                    string zip = (_indexModList[i] as IndexNode).ZipFileName;
                    string url = (_indexModList[i] as IndexNode).URL;
                    nodeList[i] = new IndexNode(name, zip, url);
                }

                //Return list
                return nodeList;
            }
        }

        #endregion

        /// <summary>
        /// Matching is exact and case sensitive; an unknown name throws rather than returning null.
        /// </summary>
        public string GetZipFileName(string displayName) {
            
            //Check if any mods is entered
            if (_indexModList == null) {
                throw new System.Exception("Index mod list is empty");    
            }

            //For each mod get zip file name
            foreach (IndexNode node in _indexModList) {

                //This mod exists.
                if (node.Name == displayName) {
                    return node.ZipFileName;
                }
            }

            //No zip file found
            throw new System.Exception(displayName + " does not exist !");

        } //End of GetZipFileName()
        
        public string GetModDisplayName(string zipName) {
            
            //Check if any mods is entered
            if (_indexModList == null) {
                throw new System.Exception("Index mod list is empty");    
            }

            //For each mod check name.
            foreach (IndexNode node in _indexModList) {

                //This mod exists.
                if (node.ZipFileName == zipName) {
                    return node.Name;
                }
            }

            //No zip file found
            throw new System.Exception("zip name does not exist !");
        } //End of GetModDisplayName()

        public string GetModUrl(string modName) {

            //Check if any mods is entered
            if (_indexModList == null) {
                throw new System.Exception("Index mod list is empty");
            }

            //For each mod check name.
            foreach (IndexNode node in _indexModList) {

                //This mod exists.
                if (node.Name == modName) {
                    return node.URL;
                }
            }

            //No mod found
            throw new System.Exception("Modname does not exist !");
        } //End of GetModUrl()
        
    }
}
