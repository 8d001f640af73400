/*
 * Carries read-only data for the start of a transfer: file name, message, total file size,
 * starting byte offset and a success flag. Every value is fixed by the constructor and has no
 * setter, so one handler cannot change what later handlers see.
 */
using System;

namespace Environment
{
    public class ProgressBeginEventArgs : EventArgs
    {
        private long _fileSize;
        private string _infoString;
        private long _startPosition;
        private string _file;
        private bool _success;

	    public  ProgressBeginEventArgs(string fileName,string infoString, long fileSize, long startPos,bool success)
	    {
		    _file = fileName;
		    _infoString = infoString;
		    _fileSize  = fileSize;
		    _startPosition = startPos;
		    _success = success;
		}
		
	    public string FileName
	    {			
		    get
		    {	
			    return _file;
		    }
		
	    }
	
	    public string InfoString
	    {
		    get
		    {
			    return _infoString;
		    }
	    }

	    public long FileSize
	    {
		    get
		    {
			    return _fileSize;
		    }
	    }
	    public long StartPosition
	    {
		    get
		    {
			    return _startPosition;
		    }
	    }
	
	
	    public bool Success
	    {		
		    get
		    {	
			    return _success;
		    }
	    }
    }
}
