/*
 * Implements RemoteFileSystemBase over a local zip archive path. CopyToRFS adds a file as an entry
 * through one ZipOutputStream that stays open across calls. The stream is opened lazily on the
 * first copy and closed by Finalize, which runs after a copy made while LastFile is true, or on
 * termination. CopyFromRFS scans the archive for one entry and extracts it through a temporary
 * ".swp" file. Both copies run on pool threads through delegate BeginInvoke and report only
 * through progress and error events, since their completion callbacks discard results and
 * exceptions. GetFiles and GetFileSize open the archive separately for reading, and the Terminate
 * flag is polled once per buffer by both copy loops.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

namespace RFS
{
  public class RemoteZipFileSystem : RemoteFileSystemBase
  {
    private string                  _remoteZipFile;
    /// <summary>
    /// Null until Init runs and again after Finalize. A non-null value means an archive is open for
    /// writing and later copies append to it.
    /// </summary>
    private ZipOutputStream         zos = null;
    /// <summary>
    /// Nothing in this class clears this flag, so once it is set every later copy stops at its
    /// first check until a caller sets it back to false.
    /// </summary>
    private bool                    _bTerminate = false;
    /// <summary>
    /// When true, DoCopyToRFS finalizes the archive after writing its file. A termination also sets
    /// it to true.
    /// </summary>
    private bool                    _lastFile;

    public RemoteZipFileSystem(string remoteZipFilePath)
    {
      _remoteZipFile = remoteZipFilePath;
    }

    public override bool Terminate
    {
      get { return _bTerminate;}
      set {_bTerminate = value;}
    }

    private IAsyncResult BeginCopyToRFS(string filePath,AsyncCallback callback)
    {
      CopyToCallback caller = new CopyToCallback(this.DoCopyToRFS);
      // The delegate is this class's own CopyToCallback, which AsyncCopyToRFS recovers from the
      // AsyncResult.
      return    caller.BeginInvoke(filePath,callback, null );
    }

    private void       AsyncCopyToRFS(IAsyncResult ar)
    {
      try
      {
        CopyToCallback caller = (CopyToCallback)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
        // The returned name is discarded and the empty catch drops any exception, so callers learn
        // of failures only from the events DoCopyToRFS raises.
        caller.EndInvoke(ar);
      }
      catch { }
    }

    /// <summary>
    /// Returns the name after the last backslash on success or on termination, _remoteZipFile when
    /// the archive cannot be created or written, "" for other failures, and null for a null path.
    /// </summary>
    private string DoCopyToRFS(string filePath)
    {
      // Time to start zipping
      ProgressCreationEventHandler(this,new Environment.ProgressCreationEventArgs(Environment.ProgressCreationEnum.Check,filePath,true));
     
      if (filePath == null)      
      {
        ErrorEventHandler(this,new RFSErrorArgs("No files to compress","Unknown file"));
        return null;
      }

      FileStream fs   = null ;
      try
      {
        // Only the first copy opens the archive. Because Init uses FileMode.Create, a copy made
        // after Finalize starts a fresh archive in place of the previous one.
        if (zos == null)
        {
          //Zip archive is not created yet
          try
          {
            ProgressCreationEventHandler(this,new Environment.ProgressCreationEventArgs(Environment.ProgressCreationEnum.Assign,filePath.Substring(filePath.LastIndexOf(@"\")+1),true));
            Init();
          }
          catch (Exception e)
	        {
            // Unable to create zip archive
            ErrorEventHandler(this,new RFSErrorArgs("No zip archive is set for"+_remoteZipFile+" !!!"+e.Message,_remoteZipFile));
            return _remoteZipFile;
  	      }
        }
        ZipEntry      ze ;

        //Create entry
        
        try
        {        
          // s is the path after its last backslash. The loop adds a directory entry for each
          // "/"-ended prefix: "x\a/b/c.txt" gives s "a/b/c.txt", then entries "a/" and "a/b/".
          string s = filePath.Substring(filePath.LastIndexOf(@"\")+1);
		      string endDir = "";
		      while(s.IndexOf("/")!=-1)
		      { 
				      endDir = endDir + s.Substring(0,s.IndexOf("/")+1);
				      ze = new ZipEntry(endDir);
				      s = s.Substring(s.IndexOf("/")+1);
				      zos.PutNextEntry(ze);
		      }

          // The file entry keeps its forward slashes, so "a/b/c.txt" lands under the directory
          // entries just written.
          ze = new ZipEntry(filePath.Substring(filePath.LastIndexOf(@"\")+1));
          zos.PutNextEntry(ze);

          // Forward slashes are turned into backslashes only to open the local file; the entry
          // name keeps them.
          fs       = new FileStream(filePath.Replace("/","\\"),FileMode.Open);
          ProgressBeginEventHandler(this,new Environment.ProgressBeginEventArgs(fs.Name.Substring(fs.Name.LastIndexOf(@"\")+1),ze.Name,fs.Length,0,true));

          // Data is copied in 1024-byte chunks, and one progress event is raised per chunk.
          byte []        b = new byte[1024];
          int            size = 0;

          while((size=fs.Read(b,0,b.Length)) > 0 )
          {
            // A termination closes the archive, so the next CopyToRFS call recreates it from
            // scratch.
            if (_bTerminate)
            {
              ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Disconnecting,filePath.Substring(filePath.LastIndexOf(@"\")+1),"Zipping terminated ",fs.Position,false));
              fs.Close();
              LastFile = true;
              Finalize();
              ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,filePath.Substring(filePath.LastIndexOf(@"\")+1),"Zipping terminated ",-1,false));
              return filePath.Substring(filePath.LastIndexOf(@"\")+1);
            }
            zos.Write(b,0,size);

            ProgressEventHandler(this,new Environment.ProgressEventArgs(Environment.ProgressEnum.Received,fs.Name.Substring(fs.Name.LastIndexOf(@"\")+1),"Zipping ",fs.Position,fs.Length,true));
          }
          
          ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Disconnecting,fs.Name.Substring(fs.Name.LastIndexOf(@"\")+1),"Finish zipping ",fs.Position,true));
          fs.Close();
        }
        catch (Exception )
        {
          if (fs != null)
          {
            fs.Close();
          }
          ErrorEventHandler(this,new RFSErrorArgs("Failed to write data to "+_remoteZipFile,_remoteZipFile));
          return _remoteZipFile;
        }
        // Without LastFile the stream stays open, so the next CopyToRFS appends to the same
        // archive.
        if (LastFile)
        {
          Finalize();
        }                
        ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,filePath.Substring(filePath.LastIndexOf(@"\")+1),"Zipping finished ",-1,true));

     }
     catch (Exception )
     {
        // This is reached when something outside the inner try blocks throws, such as Finalize or
        // an event handler.
        ErrorEventHandler(this,new RFSErrorArgs("Failed to create zip file",filePath.Substring(filePath.LastIndexOf(@"\")+1)));
        ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,filePath.Substring(filePath.LastIndexOf(@"\")+1),"Error in zip file",-1,false));
        if (fs != null)
        {
          fs.Close();
        }
        return "";
     }
      return filePath.Substring(filePath.LastIndexOf(@"\")+1);
    }

    private IAsyncResult BeginCopyFromRFS(string fileNameOnZip,string targetDirectory,AsyncCallback callback)
    {
      CopyFromCallback caller = new CopyFromCallback(this.DoCopyFromRFS);
      // This passes a null state object. AsyncCopyFromRFS recovers the CopyFromCallback from the
      // AsyncResult, as on the copy-to side.
      return    caller.BeginInvoke(fileNameOnZip,targetDirectory,callback, null );
    }
    
    private void       AsyncCopyFromRFS(IAsyncResult ar)
    {
      try
      {
        CopyFromCallback caller = (CopyFromCallback)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
        // As with copying in, the result is discarded and exceptions are dropped, so only events
        // report failure.
        caller.EndInvoke(ar);
      }
      catch { }
    }

    /// <summary>
    /// Extracts the first entry whose name matches, ignoring case, into targetDirectory, creating
    /// any subfolders. No archive set is a failure like the others. It returns "" on failure, and
    /// if no entry matches it still raises the finished events.
    /// </summary>
    private string DoCopyFromRFS(string fileNameOnZip,string targetDirectory )
    {
      // Time to start extracting/decompressing
      ProgressCreationEventHandler(this,new Environment.ProgressCreationEventArgs(Environment.ProgressCreationEnum.Check,fileNameOnZip,true));

      FileStream    fs = null ;
      ZipInputStream zis = null;
      FileStream    fs2 = null;

      try
      {
        if (_remoteZipFile == "")
        {
          throw (new Exception("No zip archive is set!"));
        }
        ProgressCreationEventHandler(this,new Environment.ProgressCreationEventArgs(Environment.ProgressCreationEnum.Assign,fileNameOnZip,true));
        
        fs       = File.OpenRead(_remoteZipFile) ; 
        zis     = new ZipInputStream(fs);

        ZipEntry      ze ;
        int           pos=0;
        // Entries are read in stream order, so finding a name costs a scan from the start of the
        // archive.
        while((ze=zis.GetNextEntry()) != null)
        {
           // Both names are lowered, so "A/B.TXT" matches "a/b.txt".
           if (ze.Name.ToLower() == fileNameOnZip.ToLower())
           {
             // The trailing separator makes the prefix test match only the folder itself, so
             // "C:\out2\x" does not pass for base "C:\out\".
             string baseDirectory = Path.GetFullPath(targetDirectory + @"\");
             // GetFullPath resolves ".." segments before the test, so an entry resolving outside
             // the base throws here, and the catch returns "".
             if (!IsInsideDirectory(baseDirectory, targetDirectory + @"\" + fileNameOnZip.Replace("/","\\")))
             {
               throw new IOException("Entry " + fileNameOnZip + " lies outside the target directory");
             }
				// Creates each folder named in the entry path and leaves only the last component.
				// For "a/b/c.txt" under "D:\t" it creates "D:\t\a" and "D:\t\a\b", with
				// fileNameOnZip "c.txt". Later events and the return value use that short name.
				while(fileNameOnZip.IndexOf("/")!=-1)
				{	
					targetDirectory = targetDirectory + "\\" + fileNameOnZip.Substring(0, fileNameOnZip.IndexOf("/"));
					if (!IsInsideDirectory(baseDirectory, targetDirectory + @"\"))
					{
						throw new IOException("Entry " + fileNameOnZip + " lies outside the target directory");
					}
					 if (!Directory.Exists(targetDirectory))
					 {
						Directory.CreateDirectory(targetDirectory);
					 }
					 fileNameOnZip = fileNameOnZip.Substring(fileNameOnZip.IndexOf("/")+1);
				}

             ProgressBeginEventHandler(this,new Environment.ProgressBeginEventArgs(fileNameOnZip,fileNameOnZip,ze.Size,0,true));    

             // delete outfile if already exists
             if (File.Exists(targetDirectory+@"\"+fileNameOnZip))
             {
                File.Delete(targetDirectory+@"\"+fileNameOnZip);
             }
             // A termination here returns before any temporary file is created.
             if (_bTerminate)
            {
              ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Disconnecting,fileNameOnZip,"Unzip terminated ",pos,false));
              zis.Close();
              fs.Close();
              ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,fileNameOnZip,"Unzip terminated ",pos,false));
              return fileNameOnZip;
            }
           
            // Data goes to a ".swp" file that File.Create truncates if it exists. The Replace has
            // no effect here, since the loop above removed every "/".
            fs2 = System.IO.File.Create(targetDirectory+@"\"+fileNameOnZip.Replace("/","\\")+".swp");   // temp file
		        int             size = 2048;
            byte[]          b = new byte[2048];
            while (true)
            {
              if (_bTerminate)
              {
                ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Disconnecting,fileNameOnZip,"Unzip terminated ",pos,false));
			          fs2.Close();
                zis.Close();
                fs.Close();
                ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,fileNameOnZip,"Unzip terminated ",pos,false));
				        return fileNameOnZip;
              }
              // Read returns 0 at the end of the current entry. pos counts the bytes extracted so
              // far and feeds the progress events.
              size = zis.Read(b,0,b.Length);
              pos += size;
              if (size > 0)
              {
                  fs2.Write(b,0,size);
              }
			        else
			        {
				        fs2.Close();
				        break;
			        }
              ProgressEventHandler(this,new Environment.ProgressEventArgs(Environment.ProgressEnum.Received,fileNameOnZip,"UnZip ",pos,ze.Size,true));
            }
            // Scanning stops at the first match, so later entries with the same name are ignored.
            break;
           }   // if
        }   // while
        // When no entry matched, this is reached with pos 0 and the name as given, and no file is
        // written.
        ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Disconnecting,fileNameOnZip,"Unzip finished ",pos,true));
		    if (File.Exists(targetDirectory+@"\"+fileNameOnZip.Replace("/","\\")+".swp"))
		    {
			    // The temporary file becomes the final file only on this path. A terminated
			    // extraction returns earlier and leaves the partial ".swp" behind.
			    File.Move(targetDirectory+@"\"+fileNameOnZip.Replace("/","\\")+".swp",targetDirectory+@"\"+fileNameOnZip.Replace("/","\\"));
		    }
        zis.Close();
        fs.Close();
        ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,fileNameOnZip,"Unzip finished ",pos,true));

     }
     catch (Exception )
     {
       // The folders created so far and any partial ".swp" file stay on disk after a failure.
       ErrorEventHandler(this,new RFSErrorArgs("Failed to extract "+fileNameOnZip,fileNameOnZip));
       if (fs2 != null)
       {
         fs2.Close();
       }
       if (zis != null)
       {
         zis.Close();
       }
       if (fs != null)
       {
         fs.Close();
       }
       ProgressEndEventHandler(this,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,fileNameOnZip,"Error in zip file",-1,false));
   
       return "";
     }
      return fileNameOnZip;
    }


    /// <summary>
    /// Create truncates an existing file, so nothing of a longer previous archive stays past the
    /// new content.
    /// </summary>
    public override void Init()
    {
		  // DoCopyToRFS calls this lazily whenever zos is null.
		  zos =  new ZipOutputStream(File.Open(_remoteZipFile,FileMode.Create));
    }

    public override void Finalize()
    {
      // CloseEntry finishes the last entry before Close writes the archive's central directory.
      // Setting zos to null lets the next copy reopen the archive.
      zos.CloseEntry();
      zos.Close();
      zos = null;
    }

    public override void CopyToRFS(string filePath)
    {
		  // Create either a thread or AsynchCallback
      AsyncCallback ac = new AsyncCallback(this.AsyncCopyToRFS);
      // This returns at once; the IAsyncResult is discarded, so nothing can wait for the copy.
      BeginCopyToRFS(filePath,ac);
    }

    /// <summary>
    /// The third argument is ignored, so a zip extraction always starts from the beginning of the
    /// entry.
    /// </summary>
    public override void CopyFromRFS(string fileNameOnRFS,string targetDirectory,bool NotUsed)
    {
      // Create either a thread or AsynchCallback
      AsyncCallback ac = new AsyncCallback(this.AsyncCopyFromRFS);
      BeginCopyFromRFS(fileNameOnRFS,targetDirectory,ac);
     }
   
    public override string[] GetFiles()
    {
      // An empty path or an archive that cannot be opened gives null rather than an empty array.
      if (_remoteZipFile == "")
      {
        return null;
      }
      string      s = ""; 
      string[]    ss;
      ZipInputStream zis = null;
      try
      {
        zis = new ZipInputStream(File.OpenRead(_remoteZipFile));
      }
      catch (Exception )
      {
        return null;
      }

      ZipEntry    ze;
      try
      {
        // Names are joined with ";" and split again below, so a name containing ";" becomes
        // several elements. A read error mid-archive keeps the names gathered so far.
        while((ze=zis.GetNextEntry()) != null)
        {
          s = s+ze.Name+";";
        }
      }
      catch (Exception )
      {
      }
      // This drops the trailing ";" so the split yields no empty last element.
      s = s.Remove(s.Length-1,1);
      ss = s.Split(new Char[]{';'});
      zis.Close();
      zis.Close();
      return ss;
    }

    public override long GetFileSize(string filename)
    {
      if (_remoteZipFile == "")
      {
        return -1;
      }
      ZipInputStream zis = null;
      try
      {
        zis = new ZipInputStream(File.OpenRead(_remoteZipFile));
      }
      catch (Exception )
      {
        return -1;
      }
      ZipEntry      zEntry;
      while((zEntry=zis.GetNextEntry()) != null)
      {
        // Unlike DoCopyFromRFS, this comparison is case-sensitive. It returns the entry's
        // uncompressed Size, or -1 for no archive, an open failure or no match.
        if (zEntry.Name == filename)
        {
          zis.Close();
          return zEntry.Size;
        }
      }
      zis.Close();
      return -1;
    }

    public override bool LastFile
    {
      get 
      {
        return _lastFile;
      }
      set 
      {
        _lastFile = value;
      }
    }

    /// <summary>
    /// This is an ordinal, case-insensitive prefix test on the resolved path. baseDirectory must
    /// already be a full path ending in a separator.
    /// </summary>
    private static bool IsInsideDirectory(string baseDirectory, string path)
    {
      return Path.GetFullPath(path).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Both delegates return the file name, which BeginInvoke and EndInvoke carry through to the
    /// completion callbacks.
    /// </summary>
    private delegate string CopyToCallback(string filePath);
    private delegate string CopyFromCallback(string fileNameOnZip,string targetDirectory);
  }
}
