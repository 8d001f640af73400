/*
 * Handler signature for progress updates during a transfer.
 */
using System;

namespace Environment
{
	public delegate void ProgressEvent(object sender, ProgressEventArgs e);
	
}
