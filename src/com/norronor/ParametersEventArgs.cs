/*
 * Event arguments carrying one Parameters object, fixed at construction and exposed read-only.
 */
using System;

namespace com.norronor
{
	public class ParametersEventArgs : EventArgs
	{
		private Parameters _parameters;

		public ParametersEventArgs(Parameters parameters)
		{
			_parameters = parameters;
		}

		public Parameters Parameters
		{
			get
			{
				return _parameters;
			}
		}
	}
}
