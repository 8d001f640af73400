/*
 * Custom setup actions run by the Windows Installer framework around installation and removal.
 * Install records the install folder and a random interface id under a machine-wide registry key,
 * converts an older installed-file list to a new format and puts launcher and image files into the
 * game folder. It also moves three game script files into a local backup folder and shows a
 * one-time help prompt. Uninstall reads the same key back to undo those steps, so it depends on
 * the values Install wrote. Nearly every step sits in its own empty catch, so one failure skips
 * only that step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using Environment;

namespace uninstall
{
    /// <summary>
    /// For more information on Installer Classes see
    /// http://go.microsoft.com/fwlink/?LinkId=54864, Creating Custom Installer Classes.
    /// </summary>
    [RunInstaller(true)]
    public class CustomInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Registry key under HKLM that Install creates and fills, and that Uninstall reads and
        /// then deletes.
        /// </summary>
        private string _modToasterRootKey = @"SOFTWARE\Brivivia\ModToaster";
        /// <summary>
        /// Game registry key whose "InstallPath" value gives the game folder; Uninstall and
        /// DeleteMods return early when the key is missing.
        /// </summary>
        private string GameRegKey = @"SOFTWARE\Electronic Arts\EA Games\Command and Conquer Generals Zero Hour";

        public CustomInstaller()
            : base()
        {
        }

        public override void Install(System.Collections.IDictionary savedState)
        {
            base.Install(savedState);

            try
            {
                string filepath = Context.Parameters["assemblypath"];
                string path = filepath.Substring(0, filepath.LastIndexOf(@"\"));


                RegistryKey rootKey = Registry.LocalMachine.CreateSubKey(_modToasterRootKey);
                rootKey.SetValue("InstallPath", path);
                // A fresh GUID with its dashes removed gives a 32-character hex string, and every
                // Install run writes a new one.
                rootKey.SetValue("comInterface", System.Guid.NewGuid().ToString().Replace("-", ""));
                rootKey.Close();

                // File names are appended to this folder with no separator in between, so the
                // returned path must end with a backslash.
                string sGameDir = Settings.Instance.GetGamePath();


                // do any installed.ml => cncgenerals.md conversion here:
                if (File.Exists(path + @"\installed.ml"))
                {
                    DataSet oldEntries = new DataSet();
                    DataSet newEntries = new DataSet();
                    try
                    {
                        // ReadSchema also loads the schema stored in the old file, so its tables
                        // and the "file" column exist before they are read.
                        oldEntries.ReadXml(path + @"\installed.ml", XmlReadMode.ReadSchema);
                        foreach (DataTable oldTable in oldEntries.Tables)
                        {
                            DataTable newTable = newEntries.Tables.Add(oldTable.TableName);
                            newTable.Columns.Add("filename");
                            foreach (DataRow oldRow in oldTable.Rows)
                            {
                                DataRow newRow = newTable.NewRow();
                                // The list keeps one table per old table and copies each row's
                                // "file" value into a column named "filename".
                                newRow["filename"] = oldRow["file"];
                                newTable.Rows.Add(newRow);
                            }
                        }
                        newEntries.WriteXml(path + @"\cncgenerals.md", XmlWriteMode.WriteSchema);
                    }
                    catch
                    {
                    }
                }


                // move launcher images:
                try
                {
                    // A launcher image is moved only when the game folder lacks it; otherwise the
                    // copy stays in the install folder.
                    if (!File.Exists(sGameDir + "Install_Final.bmp"))
                    {
                        File.Move(path + @"\Install_Final.bmp", sGameDir + "Install_Final.bmp");
                    }
                    if (!File.Exists(sGameDir + "launcher.bmp"))
                    {
                        File.Move(path + @"\launcher.bmp", sGameDir + "launcher.bmp");
                    }
                }
                catch
                {
                }


                // Move images
                try
                {
                    String imageFolder = path + @"\images\";
                    String[] imageList = Directory.GetFiles(imageFolder);
                    foreach (String filename in imageList)
                    {
                        try
                        {
                            String file = filename.Substring(filename.LastIndexOf('\\') + 1);
                            // File.Copy without overwrite throws when the name already exists; the
                            // inner catch skips just that image and goes on with the rest.
                            File.Copy(filename, sGameDir + file);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                // back up the game's script files
                string[] BackupFiles = { "MultiplayerScripts.scb", "Scripts.ini", "SkirmishScripts.scb" };
                try
                {

                    // CreateDirectory does nothing if the backup folder already exists, so
                    // rerunning Install is harmless here.
                    Directory.CreateDirectory(path + @"\backup");
                    foreach (string file in BackupFiles)
                    {
                        if (File.Exists(sGameDir + @"Data\Scripts\" + file))
                        {
                            // Moving rather than copying takes the originals out of the game's
                            // script folder; Uninstall moves them back from this backup folder.
                            File.Move(sGameDir + @"Data\Scripts\" + file, path + @"\backup\" + file);
                        }
                    }
                    if (File.Exists(path + @"\ZHAI.big"))
                    {
                        File.Move(path + @"\ZHAI.big", sGameDir + "ZHAI.big");
                    }
                }
                catch
                {
                }


                // The "installed" value acts as a first-run flag, so the help question appears
                // only on the first install against this key.
                rootKey = Registry.LocalMachine.OpenSubKey(_modToasterRootKey, true);
                if (rootKey.GetValue("installed") == null)
                {
                    rootKey.SetValue("installed", true);
                    if (MessageBox.Show("Would you like to read the help file?", "Open help file?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Process p = new Process();
                        ProcessStartInfo pstart = new ProcessStartInfo(path + "\\ModToasterHelp.chm");
                        p.StartInfo = pstart;
                        p.Start();
                    }
                }
                rootKey.Close();


                Logic.Metrics.Instance.AddLogEntry("ModToaster2 installed", "", "Install");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Installer Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // The base class handles its own uninstall first; the cleanup below then relies only
            // on registry values and files.
            base.Uninstall(savedState);

            try
            {
                RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(_modToasterRootKey, true);
                if (rootKey == null)
                {
                    return;
                }

                String path = (string)rootKey.GetValue("InstallPath");
                // An empty install path stops here, before the key is deleted, so the values stay
                // in place.
                if (path == "")
                {
                    return;
                }

                // The key is removed before any files are restored, so a later failure can't be
                // retried from these registry values.
                Registry.LocalMachine.DeleteSubKey(_modToasterRootKey);


                // move the backup files back
                rootKey = Registry.LocalMachine.OpenSubKey(GameRegKey);
                if (rootKey == null)
                {
                    return;
                }

                String sGameDir = (string)rootKey.GetValue("InstallPath");


                // remove the launcher images
                try
                {
                    if (File.Exists(sGameDir + "Install_Final.bmp"))
                    {
                        // Setting only the Archive attribute clears read-only, which would
                        // otherwise make File.Delete throw.
                        File.SetAttributes(sGameDir + "Install_Final.bmp", FileAttributes.Archive);
                        File.Delete(sGameDir + "Install_Final.bmp");
                    }
                }
                catch
                {
                }
                try
                {
                    if (File.Exists(sGameDir + "launcher.bmp"))
                    {
                        File.SetAttributes(sGameDir + "launcher.bmp", FileAttributes.Archive);
                        File.Delete(sGameDir + "launcher.bmp");
                    }
                }
                catch
                {
                }

                // Removing Images: those that Install copied in from the images folder
                string[] FilesInDir = Directory.GetFiles(sGameDir);
                foreach (string file in FilesInDir)
                {
                    try
                    {
                        // A game-folder file is deleted when a file with the same name is in the
                        // install's images folder, which is how Install's copies are found.
                        if (File.Exists(path + @"\images\" + Path.GetFileName(file)))
                        {
                            File.Delete(file);
                        }
                    }
                    catch
                    {
                    }
                }


                string[] BackupFiles = { "MultiplayerScripts.scb", "Scripts.ini", "SkirmishScripts.scb" };
                try
                {
                    foreach (string file in BackupFiles)
                    {
                        if (File.Exists(path + @"\backup\" + file))
                        {
                            // File.Move throws if the destination already exists, and the shared
                            // catch then skips the remaining files and the ZHAI.big removal.
                            File.Move(path + @"\backup\" + file, sGameDir + "Data\\Scripts\\" + file);
                        }
                    }
                    if (File.Exists(sGameDir + "ZHAI.big"))
                    {
                        File.Delete(sGameDir + "ZHAI.big");
                    }

                    // Directory.Delete without the recursive flag only removes an empty folder, so
                    // leftover backups make it throw and the folder stays.
                    if (Directory.Exists(path + @"\backup\"))
                    {
                        // make sure we don't delete one we shouldn't:
                        Directory.Delete(path + @"\backup\");
                    }
                }
                catch
                {
                }

            }
            catch
            {
            }
        }


        /// <summary>
        /// Deletes the game-folder files named in each row's "file" column of installed.ml in the
        /// given folder, trying the exact name first and then the same name with ".big" changed to
        /// ".Mod".
        /// </summary>
        public void DeleteMods(string installDir)
        {
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(GameRegKey);
            if (rootKey == null)
            {
                return;
            }

            String sGameDir = (string)rootKey.GetValue("InstallPath");

            // Loop thru the installed files (list stored in installed.ml) and delete the
            // mod files from the Generals installation directory, also those whose .big
            // extention was renamed to .Mod.
            string path = installDir + @"\installed.ml";
            if (File.Exists(path))
            {
                DataSet modsToRestore = new DataSet();

                try
                {
                    // If reading fails, the DataSet stays empty and the loops below do nothing.
                    modsToRestore.ReadXml(path, XmlReadMode.ReadSchema);
                }
                catch (Exception)
                {
                }

                for (Int32 i = 0; i < modsToRestore.Tables.Count; i++)
                {
                    foreach (DataRow row in modsToRestore.Tables[i].Rows)
                    {
                        if (File.Exists(sGameDir + row["file"].ToString()))
                        {
                            File.SetAttributes(sGameDir + row["file"].ToString(), FileAttributes.Archive);
                            File.Delete(sGameDir + row["file"].ToString());
                        }
                        else if (File.Exists(sGameDir + row["file"].ToString().Replace(".big", ".Mod")))
                        {
                            // Replace changes every ".big" in the name, so "maps.big" gives
                            // "maps.Mod"; this is tried only when the exact name is absent.
                            File.SetAttributes(sGameDir + row["file"].ToString().Replace(".big", ".Mod"), FileAttributes.Archive);
                            File.Delete(sGameDir + row["file"].ToString().Replace(".big", ".Mod"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes only the files directly inside installDir, not its subfolders, and ignores each
        /// file that can't be deleted.
        /// </summary>
        private void RemoveModToasterFiles(string installDir)
        {
            foreach (string file in Directory.GetFiles(installDir))
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    ;// don't really care if this fails
                }
            }
        }

    }
}
