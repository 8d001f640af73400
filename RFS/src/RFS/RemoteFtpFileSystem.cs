/*
 * Adapts an FtpClient to the RemoteFileSystemBase contract. The constructor builds the client and
 * subscribes to its status and error events, which FtpClientStatusHandler and
 * FtpClientErrorHandler turn into the base class's progress and error events. Init starts an
 * asynchronous login, and uploads and downloads also run asynchronously; their callbacks end the
 * call and turn any exception into an error event. File listing and size queries go straight to
 * the client on the caller's thread, and the Terminate flag lives in the client, not here.
 */
using System;
using System.IO;

using Ftp;

namespace RFS
{
  public class RemoteFtpFileSystem : RemoteFileSystemBase
  {
    private FtpClient  _fc = null;
    private string     _url;
    private bool       _loggedIn = false;
  
    public bool IsLoggedIn        { get { return _loggedIn;}        }
    /// <summary>
    /// Reading or setting this goes straight to the client, so _fc must be non-null, which the
    /// constructor ensures.
    /// </summary>
    public override bool Terminate { get {return _fc.Terminate;} set {_fc.Terminate = value; } }


     public RemoteFtpFileSystem(string url,string userName,string pass,int retries)
    {
      _url = url;
      _fc  = new FtpClient(url,userName,pass,retries);
      // Subscribing here, before Init can start the login, lets the Connecting and Authorizing
      // statuses of the login reach this object's listeners.
      _fc.FtpClientStatus += new FtpClientStatusEvent(this.FtpClientStatusHandler);
      _fc.FtpClientError  += new FtpClientErrorEvent (this.FtpClientErrorHandler);
    }

    /// <summary>
    /// Runs on a pool thread when the login ends. The logged-in flag is set only when the login
    /// returned 0; a refused login returns less and one that throws leaves it false.
    /// </summary>
    private void AsyncLoggedIn(IAsyncResult ar)
    {
      try
      {
        // The cast recovers the delegate that BeginLogin invoked. If ar came from anything else
        // the cast throws, and the catch reports it as a failed logon.
        FtpClient.LoginCallback caller  = (FtpClient.LoginCallback)(((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate);
        _loggedIn = caller.EndInvoke(ar) == 0;
        // This begin event with empty names, -1 sizes and success true is raised after EndInvoke
        // returns, whether or not the login result was 0.
        ProgressBeginEventHandler(this,new Environment.ProgressBeginEventArgs("","",-1,-1,true));
      }
      catch(Exception )
      {
        // Tell the user
        ErrorEventHandler(this,new RFSErrorArgs("Failed to log on to the server","Unknown file"));
      }
    }

    private void AsyncCopyFromCB(IAsyncResult ar)
    {
      try
      {
        FtpClient.DownloadFileCallback caller  = (FtpClient.DownloadFileCallback)(((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate);
        // EndInvoke rethrows any exception the download threw on the pool thread, so the catch
        // below can report it.
        caller.EndInvoke(ar);
      }
      catch(Exception x)
      {
        //Tell the user
        ErrorEventHandler(this,new RFSErrorArgs("Failed to download file from the server\n"+x.Message,"Unknown file"));
      }
    }

    private void AsyncGetFilesCB(IAsyncResult ar)
    {
    }

    private void AsyncGetDirectoriesCB(IAsyncResult ar)
    {
     
    }
    private void AsyncCopyToCB(IAsyncResult ar)
    {
      try
      {
        FtpClient.UploadFileCallback caller  = (FtpClient.UploadFileCallback)(((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate);
        caller.EndInvoke(ar);
      }
      catch(Exception x)
      {
        //Tell the user
        ErrorEventHandler(this,new RFSErrorArgs("Failed to upload file to the server\n"+x.Message,"Unknown file"));
      }
    }
    private void AsyncRenameCB(IAsyncResult ar)
    {
      
    }
    
    private void AsyncDeleteCB(IAsyncResult ar)
    {
      
    }

    private void AsyncGetFileSizeCB(IAsyncResult ar)
    {
      
    }

    public delegate void  AsyncCopyFrom();
    public delegate void  AsyncCopyTo();
    public delegate void  AsyncLogIn();

    public delegate void FtpCallback(object sender,FtpClientEventArgs args);
    public delegate void ErrorCallback(object sender,RFS.RFSErrorArgs args);

    /// <summary>
    /// Maps FTP client states onto the progress events of the base class. Connecting and
    /// Authorizing are reported as the Check and Assign creation stages, and Disconnecting as
    /// a finished download. Any other state raises no event.
    /// </summary>
    private void FtpClientStatusHandler(object sender,FtpClientEventArgs e)
    {
      switch(e.FtpStatusEnum)
      {
        case (FtpStatusEnum.Connecting):
                ProgressCreationEventHandler(sender,new Environment.ProgressCreationEventArgs(Environment.ProgressCreationEnum.Check,e.InfoString,e.Success));
                break;
        case (FtpStatusEnum.Authorizing):
                ProgressCreationEventHandler(sender,new Environment.ProgressCreationEventArgs(Environment.ProgressCreationEnum.Assign, e.InfoString,e.Success));
                break;
        case (FtpStatusEnum.Connected):
                // A Connected status is reported as the start of a transfer, with the client's
                // file name, size and current position.
                ProgressBeginEventHandler(sender,new Environment.ProgressBeginEventArgs(e.FileName,e.InfoString,e.FileSize,e.DownloadPosition,e.Success)); // download
                break;
        case (FtpStatusEnum.Transfering):
                ProgressEventHandler(sender,new Environment.ProgressEventArgs(Environment.ProgressEnum.Received,e.FileName,e.InfoString,e.DownloadPosition,e.FileSize,e.Success));
                break;
        case (FtpStatusEnum.Disconnecting):
                ProgressEndEventHandler(sender,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Disconnecting,e.FileName,e.InfoString,e.DownloadPosition,e.Success)); 
                
                break;
        // Idle is reported as a final end event, after the Disconnecting end event for the same
        // transfer.
        case (FtpStatusEnum.Idle):
               
          ProgressEndEventHandler(sender,new Environment.ProgressEndEventArgs(Environment.ProgressEndEnum.Idle,e.FileName,e.InfoString,e.DownloadPosition,e.Success)); 
                 
                break;
      }
    }

    private void FtpClientErrorHandler(object sender,FtpClientErrorEventArgs e)
    {
      // The FTP client stays the sender, so handlers see the client rather than this object.
      ErrorEventHandler(sender,new RFSErrorArgs(e.ErrorMsg,e.FileName));
    }

    public override void Init()
    {
      // Init returns at once. IsLoggedIn stays false until AsyncLoggedIn has run on the pool
      // thread.
      AsyncCallback caller = new AsyncCallback(this.AsyncLoggedIn);
      // Asnch log in
      _fc.BeginLogin(caller);
    }

    public override void CopyToRFS(string filePath)
    {
      // upload to the server's current folder
      FtpClient.UploadFileCallback upload = new FtpClient.UploadFileCallback(_fc.Upload);
      // The Upload call runs on a pool thread through the delegate's BeginInvoke, with a null
      // state object. Its failures are seen only through AsyncCopyToCB's error event.
      upload.BeginInvoke(filePath,false,new AsyncCallback(this.AsyncCopyToCB),null);
    }

    public override void CopyFromRFS(string remFileName,string targetDirectory,bool resume)
    {
       // dowmload from server
      AsyncCallback caller = new AsyncCallback(this.AsyncCopyFromCB);
      
      // The local path is targetDirectory, a backslash and the part of remFileName after its last
      // backslash. For example "pub\a.txt" into "C:\tmp" gives "C:\tmp\a.txt". With no backslash,
      // LastIndexOf gives -1, so Substring(0) keeps the whole name, and forward slashes are not
      // split.
      _fc.BeginDownload(remFileName,targetDirectory+@"\"+remFileName.Substring(remFileName.LastIndexOf(@"\")+1),resume,caller);
    }

    public override string[] GetFiles()
    {
      // This call is synchronous and blocks the caller until the client returns the list.
      return _fc.GetFileList();
    }

    public override long GetFileSize(string fileName)
    {
      return _fc.GetFileSize(fileName);
    }

    /// <summary>
    /// This always reads true and ignores writes, so callers cannot use it to mark a last transfer
    /// here.
    /// </summary>
    public override bool LastFile
    {
      get 
      {
        return true;
      }
      set 
      {
      }
    }

    public override void	Finalize()
    {
    }
  }
}
