using System.Collections.Generic;

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// A finite-state machine over the states of TState. TSelf is the deriving class, handed to the
	/// handlers. Setting State runs the old state's exit handler, then the new state's enter handler,
	/// also when the new state is the same as the old one; Update runs the current state's exec
	/// handler. Handlers get the master time source's TotalTime. A state that was not added when it
	/// was entered has no handlers (none run for it, up to its exit) and can still be set.
	/// </summary>
	public class Object<TSelf, TState>
	{
		public delegate void Function(TSelf self, float time);

		protected class StateHandlers
		{
			public Function enter;
			public Function exec;
			public Function exit;
		}

		protected Dictionary<TState, StateHandlers> states = new Dictionary<TState, StateHandlers>();
		protected TState state;
		// The handlers the current state was entered with (null: none).
		protected StateHandlers stateHandlers;

		public TState State
		{
			get { return state; }
			set
			{
				if (stateHandlers != null && stateHandlers.exit != null)
				{
					stateHandlers.exit(Self, CurrentTime);
				}

				state = value;
				states.TryGetValue(state, out stateHandlers);

				if (stateHandlers != null && stateHandlers.enter != null)
				{
					stateHandlers.enter(Self, CurrentTime);
				}
			}
		}

		public void AddState(TState stateId, Function enter, Function exec, Function exit)
		{
			StateHandlers handlers = new StateHandlers();
			handlers.enter = enter;
			handlers.exec = exec;
			handlers.exit = exit;
			states[stateId] = handlers;
		}

		public void Update()
		{
			if (stateHandlers != null && stateHandlers.exec != null)
			{
				stateHandlers.exec(Self, CurrentTime);
			}
		}

		protected TSelf Self
		{
			get { return (TSelf)(object)this; }
		}

		protected float CurrentTime
		{
			get { return TimeManager.Instance.MasterSource.TotalTime; }
		}
	}
}
