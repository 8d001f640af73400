/*
 * Holds one mod's display name, zip file name and URL; IndexFileHandler reads these from and
 * writes them to the index file, and its lookups match on Name or ZipFileName.
 */
using System;

namespace Mods {
    public class IndexNode {
        string _name;
        string _zipFileName;
        string _url;

        /// <summary>
        /// The constructor stores its values unchecked, so an empty string can get in here even
        /// though the setters refuse one.
        /// </summary>
        public IndexNode(string modName, string modZipFileName, string modUrl) {
            _name = modName;
            _zipFileName = modZipFileName;
            _url = modUrl;
        }

        public string Name {
            get {
                return _name;
            }
            set {
                // A null value throws as well, because Length is read before any check.
                if (value.Length == 0) {
                    throw new System.Exception("Ilegal mod name!");
                }
                _name = value;
            }
        }

        public string ZipFileName {
            get {
                return _zipFileName;
            }
            set {
                if (value.Length == 0) {
                    throw new System.Exception("Ilegal zip file name!");
                }
                _zipFileName = value;
            }
        }

        public string URL {
            get {
                return _url;
            }
            set {
                if (value.Length == 0) {
                    throw new System.Exception("Ilegal url!");
                }
                _url = value;
            }
        }
    }
}
