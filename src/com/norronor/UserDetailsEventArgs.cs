/*
 * Event arguments wrapping a UserDetails object; UserLoggedIn is true exactly when that object is
 * non-null.
 */
using System;

namespace com.norronor
{
	public class UserDetailsEventArgs : EventArgs
	{
		private UserDetails _userDetails;

		public UserDetailsEventArgs(UserDetails userDetails)
		{
			_userDetails = userDetails;
		}

		public UserDetails UserDetails
		{
			get
			{
				return _userDetails;
			}
		}

		public bool UserLoggedIn
		{
			get
			{				
				return _userDetails != null;
			}
		}
	}
}
