/*
 * Records a mod's name and the files it installed; InstalledFileHandler builds these from and
 * writes them to the installed file, and checks file conflicts through Files.
 */
using System;
using System.Collections;

namespace Mods {
    public class InstalledNode {
        string _name;
        ArrayList _files;

        public InstalledNode(string modName) {
            _name = modName;
            _files = new ArrayList();
        }

        /// <summary>
        /// Keeps the given list itself, so AddFile and FilesToLower also change the caller's list.
        /// </summary>
        public InstalledNode(string modName, ArrayList files) {
            _name = modName;
            _files = files;
        }

        public void AddFile(string fileName) {
            
            //Check if doubles
            foreach (string file in _files) {
                // The match is exact and case-sensitive, so "A.big" and "a.big" both get in unless
                // FilesToLower runs first.
                if (file == fileName) {
                    throw new System.Exception("File already defined for that mod!");
                }
            }

            //Adding new name. OK
            _files.Add(fileName);
        }

        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        public string[] Files {
            get {
                // Returns a new array, so changing it leaves the node's list alone.
                string[] files = new string[_files.Count];
                int i = 0;
                foreach (string file in _files) {
                    files[i++] = file;
                }

                return files;
            }
            set {
                _files = new ArrayList(value);
            }
        }

        public void FilesToLower() {
            for (int i = 0; i < _files.Count; i++) {
                _files[i] = ((string)_files[i]).ToLower();
            }
        }
    }
}
