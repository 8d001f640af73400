/*
 * Holds a news url for an event; a null url throws, so Url is never null.
 */
using System;

namespace Logic
{
	public class LogicNewsEventArgs
	{
		private string url;
		public LogicNewsEventArgs(string url)
		{
			if (url == null)
				throw new Exception("url can't be null!");
			this.url = url;
		}

		public string Url
		{
			get {return url;}
		}
	}
}
