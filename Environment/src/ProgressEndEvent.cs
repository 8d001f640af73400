using System;

namespace Environment
{
	/// <summary>
	/// When a FTP task completes
	/// </summary>
	public delegate void ProgressEndEvent(object sender, ProgressEndEventArgs e);
	
}
