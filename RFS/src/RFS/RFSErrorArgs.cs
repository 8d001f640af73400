/*
 * Carries an error message and the name of the file it concerns, read-only after construction, to
 * handlers of RFSErrorEvent.
 */
using System;

namespace RFS
{
  public class RFSErrorArgs : EventArgs
  {
    private string _errorMsg;
    private string _fileName;
    public RFSErrorArgs(string errorMsg,string fileName)
    {
      _errorMsg = errorMsg;
      _fileName = fileName;
    }
    
    public string  FileName { get { return _fileName;}  }
    public string  ErrorMsg { get { return _errorMsg;}  }
  }

  public delegate void RFSErrorEvent(object sender,RFSErrorArgs e);
}
