/*
 * Declares the progress event delegate, which takes a sender and LogicProgressEventArgs.
 */
using System;

namespace Environment
{
	public delegate void LogicProgressEvent(object sender, LogicProgressEventArgs e);
}
