/*
 * Wraps one Image for an event, keeping the given reference.
 */
using System.Drawing;

namespace Logic
{
	public class LogicImageEventArgs
	{
		private Image _image;
		public LogicImageEventArgs(Image image)
		{
			_image = image;
		}

		public Image Image
		{
			get { return _image; }
		}
	}
}
