namespace com.norronor
{
	/// <summary>
	/// The parameters the portal hands to the game (carried by ParametersEventArgs).
	/// </summary>
	public class Parameters
	{
	}
}
