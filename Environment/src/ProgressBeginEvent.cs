/*
 * Handler signature raised when a transfer begins.
 */
using System;

namespace Environment
{
    public delegate void ProgressBeginEvent(object sender, ProgressBeginEventArgs e);
	
}
