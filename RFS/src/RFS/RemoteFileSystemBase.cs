/*
 * Sets out the abstract contract that a remote file system implementation fills in: setup and
 * teardown, copying files to and from the remote side, listing and sizing, plus the Terminate and
 * LastFile flags. It also owns five progress and error events. Their listeners are kept in private
 * delegate fields, so subclasses raise them only through the protected handler methods, while any
 * caller can raise the error event through the public ErrorEventHandler. Raising an event with no
 * listener attached does nothing.
 */
using System;

using Environment;

namespace RFS
{ 
	public abstract class RemoteFileSystemBase
	{
		#region Private Abstract Variables

		//////////////////////////////////////////////////////////////////////////
		// ABSTRACT VARIABLES: Additional variables after inheritation (OPTIONAL)
		//////////////////////////////////////////////////////////////////////////

		#endregion

		#region Protected Abstract Methods
		//////////////////////////////////////////////////////////////////////////
		// ABSTRACT METHODS: Additional methods after inheritation (OPTIONAL)
		//////////////////////////////////////////////////////////////////////////

		#endregion
		
		////////////////////////////////////////////////////////////////////////////////////////////////////////

		#region Public Abstract Methods
		public abstract void    Init();
		public abstract void    Finalize();
		public abstract void    CopyToRFS(string filePath);
		public abstract void    CopyFromRFS(string fileNameOnRFS, string targetDirectory, bool resume);
		public abstract string[]    GetFiles();	
		public abstract long GetFileSize( string fileName );
		#endregion

		#region Public Abstract Variables
		public abstract bool    Terminate{ get; set; }
		public abstract bool	LastFile{ get; set; }
		#endregion

		////////////////////////////////////////////////////////////////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////////////
		// EVENTS BELOW DOES NOT NEED TO BE IMPLEMENTED,BUT SOME MIGHT BE USEFUL  
		//////////////////////////////////////////////////////////////////////////
		#region Progress Events

		private ProgressBeginEvent NofityProgressBeginEventListeners;
		private ProgressCreationEvent NofityProgressCreationEventListeners;
		private ProgressEvent NofityProgressEventListeners;
		private ProgressEndEvent NofityProgressEndEventListeners;
		private RFSErrorEvent NofityErrorEventListeners;
                		
		/// <summary>
		/// Delegate.Combine and Delegate.Remove behave here like += and -=; removing a handler that
		/// was never added leaves the list unchanged.
		/// </summary>
		public event ProgressBeginEvent OnProgressBegin
		{
			add 
			{
				NofityProgressBeginEventListeners = (ProgressBeginEvent)System.Delegate.Combine(NofityProgressBeginEventListeners, value);
			}
			remove 
			{
				NofityProgressBeginEventListeners = (ProgressBeginEvent)System.Delegate.Remove(NofityProgressBeginEventListeners, value);
			}
		}
		
		public event ProgressCreationEvent OnProgressCreation
		{
			add 
			{
				NofityProgressCreationEventListeners = (ProgressCreationEvent)System.Delegate.Combine(NofityProgressCreationEventListeners, value);
			}
			remove 
			{
				NofityProgressCreationEventListeners = (ProgressCreationEvent)System.Delegate.Remove(NofityProgressCreationEventListeners, value);
			}
		}

		public event ProgressEvent OnProgress
		{
			add 
			{
				NofityProgressEventListeners = (ProgressEvent)System.Delegate.Combine(NofityProgressEventListeners, value);
			}
			remove 
			{
				NofityProgressEventListeners = (ProgressEvent)System.Delegate.Remove(NofityProgressEventListeners, value);
			}
		}

		public event ProgressEndEvent OnProgressEnd
		{
			add 
			{
				NofityProgressEndEventListeners = (ProgressEndEvent)System.Delegate.Combine(NofityProgressEndEventListeners, value);
			}
			remove 
			{
				NofityProgressEndEventListeners = (ProgressEndEvent)System.Delegate.Remove(NofityProgressEndEventListeners, value);
			}
		}

		/// <summary>
		/// Uses += and -= on its field, which has the same effect as the Combine and Remove form
		/// used by the progress events.
		/// </summary>
		public event RFSErrorEvent NotifyErrorEvent  
		{
			add 
			{
				NofityErrorEventListeners += value;
			}
			remove 
			{
				NofityErrorEventListeners -= value;
			}
		}

		/// <summary>
		/// Listeners run synchronously on the caller's thread in the order they were added; an
		/// exception from one stops the rest and reaches the caller.
		/// </summary>
		protected void ProgressCreationEventHandler( Object sender, ProgressCreationEventArgs e ) 
		{
            		if (NofityProgressCreationEventListeners != null)  
			{
				NofityProgressCreationEventListeners( sender, e );
			}
		} 

		protected void ProgressBeginEventHandler( Object sender, ProgressBeginEventArgs e ) 
		{
            		if (NofityProgressBeginEventListeners != null)  
			{
				NofityProgressBeginEventListeners( sender, e );
			}
		}  //end of ProgressBeginEventHandler

		protected void ProgressEventHandler( Object sender, ProgressEventArgs e ) 
		{
	            	if ( NofityProgressEventListeners != null ) 
			{
				NofityProgressEventListeners( sender, e );
			}
		}  //end of ProgressEventHandler

		protected void ProgressEndEventHandler( Object sender, ProgressEndEventArgs e ) 
		{
	            	if ( NofityProgressEndEventListeners != null ) 
			{
				NofityProgressEndEventListeners( sender, e );
			}
		}  //end of ProgressEndEventHandler
		
		/// <summary>
		/// Unlike the progress raisers this one is public, so code outside the class hierarchy can
		/// also pass an error to the listeners.
		/// </summary>
		public void ErrorEventHandler( Object sender, RFSErrorArgs e ) 
		{
	            	if ( NofityErrorEventListeners != null ) 
			{
				NofityErrorEventListeners( sender, e );
			}
		}  //end of ErrorEventHandler

		#endregion //Progress Events

	}  //end of class
}  //end of namespace
