namespace com.norronor
{
	/// <summary>
	/// Base of the portal API's services.
	/// </summary>
	public abstract class AbstractService
	{
	}
}
