using System.Collections.Generic;
using UnityEngine;

namespace com.norronor
{
	//--------------------------------------
	// STATE MACHINE
	//--------------------------------------

	/// <summary>
	/// Holds states by id and ticks the current one. ChangeState exits the current state and enters
	/// the one with the given id; an id the machine does not hold is reported and changes nothing.
	/// </summary>
	public class StateMachine
	{
		public void AddState(IState state)
		{
			_states[state.Id] = state;
		}

		public void ChangeState(string id)
		{
			IState next;
			if (!_states.TryGetValue(id, out next))
			{
				Debug.LogError("StateMachine.ChangeState - no state with id \"" + id + "\".");
				return;
			}

			if (_currentState != null)
			{
				_currentState.Exit();
			}

			_currentState = next;
			_currentState.Enter();
		}

		public void Update()
		{
			if (_currentState != null)
			{
				_currentState.Update();
			}
		}

		protected Dictionary<string, IState> _states = new Dictionary<string, IState>();
		protected IState _currentState;
	}
}
