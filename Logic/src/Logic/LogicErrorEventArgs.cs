/*
 * Holds one error message, fixed at construction and read-only.
 */
namespace Logic
{
	public class LogicErrorEventArgs
	{
		private string _errorMessage;
		public LogicErrorEventArgs(string errorMessage)
		{
			_errorMessage = errorMessage;
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
		}
	}
}
