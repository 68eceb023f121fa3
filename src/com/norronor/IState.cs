/*
 * A state with an Id and hooks for Enter, Update and Exit.
 */
namespace com.norronor
{
	public interface IState
	{
		string Id
		{
			get;
		}

		void Enter();

		void Update();

		void Exit();
	}
}
