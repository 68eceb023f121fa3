using System;
using com.norronor;

namespace com.norronor
{
	/// <summary>
	/// Exposes the Parameters object given at construction, read-only.
	/// </summary>
	public class ParametersEventArgs : EventArgs
	{
		private com.norronor.Parameters _parameters;

		public ParametersEventArgs(com.norronor.Parameters parameters)
		{
			_parameters = parameters;
		}

		public com.norronor.Parameters Parameters
		{
			get
			{
				return _parameters;
			}
		}
	}
}
