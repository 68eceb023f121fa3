namespace SBS.Core.FSM
{
	/// <summary>
	/// The same machine as DALTETEC.Core.FSM.Object.
	/// </summary>
	public class Object<TSelf, TState> : DALTETEC.Core.FSM.Object<TSelf, TState>
	{
	}
}
