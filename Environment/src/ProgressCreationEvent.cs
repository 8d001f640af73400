/*
 * Handler signature for folder check and folder creation progress.
 */
using System;

namespace Environment
{
	public delegate void ProgressCreationEvent(object sender, ProgressCreationEventArgs e);
	
}
