/*
 * Event arguments carrying one integer, RequestedUpdatePool, fixed at construction and exposed
 * read-only.
 */
using System;

namespace com.norronor
{
	public class UpdateEventArgs : EventArgs
	{
		private int _requestedUpdatePool;

		public UpdateEventArgs(int requestedUpdatePool)
		{
			_requestedUpdatePool = requestedUpdatePool;
		}

		public int RequestedUpdatePool
		{
			get
			{
				return _requestedUpdatePool;
			}
		}
	}
}
