/*
 * Event arguments carrying one read-only string message set at construction.
 */
using System;

namespace com.norronor
{
	public class MessageEventArgs : EventArgs
	{
		private string _message;

		public MessageEventArgs(string message)
		{
			_message = message;
		}

		public string Message
		{
			get
			{
				return _message;
			}
		}
	}
}
