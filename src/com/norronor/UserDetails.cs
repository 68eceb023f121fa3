namespace com.norronor
{
	/// <summary>
	/// The portal user's details (carried by UserDetailsEventArgs; null means logged out).
	/// </summary>
	public class UserDetails
	{
	}
}
