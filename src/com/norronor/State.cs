/*
 * Base state for a StateMachine that holds an id and the owning machine. Its Enter, Update and
 * Exit hooks are empty virtuals for subclasses to override.
 */
namespace com.norronor
{
	//--------------------------------------
	// STATE
	//--------------------------------------
	
	public class State : IState 
	{
		public State(string id, StateMachine stateMachine)
		{
			_id = id;
			_stateMachine = stateMachine;
		}
		
		public string Id
		{
			get { return _id; }
		}
		
		public virtual void Enter()
		{
			
		}
		
		public virtual void Update()
		{
			
		}
		
		public virtual void Exit()
		{
			
		}
		
		protected StateMachine _stateMachine;
		protected string _id = string.Empty;
		
	}
}
