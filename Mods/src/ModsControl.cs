using System;
using System.Collections;
using System.Data;

namespace Mods {
    public class ModsControl {
        IndexFileHandler _indexFileHandler;
        InstalledFileHandler _installedFileHandler;

        #region Private helper methods

        //https://www.simple-talk.com/blogs/2005/05/23/detecting-if-a-file-is-an-xml-asp-net-file-for-httphandlerfactory/
        public static bool IsXMLLegalFile(string filePath) {
            try {
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(filePath, XmlReadMode.ReadSchema);

                //Schema found
                return true;
            } catch {

                //No schema found
                return false;
            }
        }

        #endregion Private helper methods

        #region Constructor

        /// <summary>
        /// Index is opened without overwrite so an existing catalogue is kept.
        /// </summary>
        public ModsControl(string indexFilePath, string installedFilePath) {
            _indexFileHandler = new IndexFileHandler(indexFilePath, false);
            _installedFileHandler = new InstalledFileHandler(installedFilePath);
        }

        #endregion Constructor

        #region File operations

        public void Import() {
            _indexFileHandler.Import();
            _installedFileHandler.Import();
        }

        public void Export() {
            _indexFileHandler.Export(); 
            _installedFileHandler.Export();
        }

        #endregion File operation

        #region Installed file methods

        /// <summary>
        /// Checks for clashes and saves; if either check fails the exception passes up and nothing
        /// is written.
        /// </summary>
        public void NotifyModDownload(InstalledNode newNode) {

            //Dont proceed if null mod
            if (newNode == null) {
                return;
            }

            _installedFileHandler.notifyAdd(newNode);
            _installedFileHandler.Export();
        }

        public void NotifyDeleteMod(string delMod) {
            try {
                _installedFileHandler.notifyRemove(delMod);
            } catch (System.Exception e) {
                throw new System.Exception("Failed to delete mod " + delMod + " Error: " + e.Message);
            }
        }

        //Get list of installed mods in their display names
        public string[] GetInstalledList() {

            ArrayList _returnArray = new ArrayList();

            foreach (string modName in _installedFileHandler.InstalledModList) {
                _returnArray.Add(modName);
            }

            //Add the ZeroHour standard into the installed mods
            _returnArray.Add("C&C Zero Hour");

            return (string[])_returnArray.ToArray(typeof(string));
        }

        public ArrayList GetInstalledListAsArrayList() {
            return _installedFileHandler.InstalledModListAsArrayList;
        }

        //Get list of the mods not yet installed in their display names
        public string[] GetNotInstalledList() {

            string[] indexMods = _indexFileHandler.IndexModList;
            ArrayList returnMods = new ArrayList();

            //Compare list added to installation files in location
            for (int i = 0; i < indexMods.Length; i++) {
                // The base game always counts as installed here, so it never shows as missing.
                if (!IsModInstalled(indexMods[i])) {
                    returnMods.Add(indexMods[i]);
                }
            }

            //Create list of not installed mods names
            string[] _out = new string[returnMods.Count];
            int j = 0;

            //Insert into returning list
            foreach (string name in returnMods) {
                _out[j++] = name;
            }

            return _out;
        }

        //Gets the mod node from the installed mod handler
        public InstalledNode GetInstalledMod(string modName) {
            return _installedFileHandler.GetInstalledMod(modName);
        }

        #endregion Installed file methods

        #region bool methods
        //Check if mod or C&C Standard is installed by looking in installed mods xml
        public bool IsModInstalled(string modName) {

            //Check if ZeroHour with a small hack.
            if (modName.ToLower() == "c&c zero hour"){
                return true;
            }

            //Check if the mod is in installed mods file
            string[] _installedMods = _installedFileHandler.InstalledModList;
            for (int i = 0; i < _installedMods.Length; i++) {
                if (modName == _installedMods[i]) {
                    return true;
                }
            }

            //Didnt find it, will return false
            return false;
        }

        public bool modConflictExists(InstalledNode mod) {
            try {
                return _installedFileHandler.modConflictExist(mod);
            } catch (System.Exception e) {
                throw new System.Exception(e.Message);
            }
        }

        public bool filesConflictExists(InstalledNode mod) {
            try {
                return _installedFileHandler.filesConflictExist(mod);
            } catch (System.Exception e) {
                throw new System.Exception(e.Message);
            }
        }

        #endregion

        #region Index file methods

        //Converts the given displayName to its zip file name. Assumes that the name given is valid.
        public string GetZipFileName(string displayName) {
            return _indexFileHandler.GetZipFileName(displayName);
        }

        public string GetModDisplayName(string zipName) {
            return _indexFileHandler.GetModDisplayName(zipName);
        }

        public string GetModUrl(string modName) {
            return _indexFileHandler.GetModUrl(modName);
        }

        #endregion Index file methods
    }
}
