using UnityEngine;

namespace com.norronor
{
	//--------------------------------------
	// WAIT STATE
	//--------------------------------------	
		public class WaitState : State
		{
			/// <summary>
			/// Waits waitTime seconds after each Enter, then asks the machine to switch to nextStateId.
			/// </summary>
			public WaitState(string id, StateMachine stateMachine, float waitTime, string nextStateId) : base(id, stateMachine)
			{
				_waitTime = waitTime;
				_nextStateId = nextStateId;
			}
			
			public override void Enter()
			{
				// The timer resets on every Enter, so re-entering restarts the full wait.
				_timeRemaining = _waitTime;
			}
	
			public override void Update()
			{
				_timeRemaining -= Time.deltaTime;
				
				// The check is strictly below zero. With t = 0 the change happens on the first
				// Update that has a positive deltaTime.
				if (_timeRemaining < 0)
				{
					_stateMachine.ChangeState(_nextStateId);
				}
			}
			
			protected float _waitTime;
			
			private float _timeRemaining;
			
			string _nextStateId;
		}
}
