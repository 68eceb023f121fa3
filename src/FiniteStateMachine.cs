using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour that carries a DALTETEC finite-state machine with int state ids. On Start it
/// enters startState; each Update runs the current state's exec handler. Handlers come either from
/// a deriving class, through fsmObject.AddState, or from stateMessages: for each listed state id,
/// the names of the messages the machine sends to its own GameObject, with the time, when the state
/// is entered, executed and left (an empty name sends nothing).
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public class FSMObject : DALTETEC.Core.FSM.Object<FSMObject, int>
	{
	}

	[System.Serializable]
	public class StateMessages
	{
		public int stateId;
		public string enterMessage;
		public string execMessage;
		public string exitMessage;

		public StateMessages()
		{
		}

		public StateMessages(int _stateId, string _enterMessage, string _execMessage, string _exitMessage)
		{
			stateId = _stateId;
			enterMessage = _enterMessage;
			execMessage = _execMessage;
			exitMessage = _exitMessage;
		}
	}

	public int startState = 0;

	public List<StateMessages> stateMessages = new List<StateMessages>();

	protected FSMObject fsmObject = new FSMObject();

	public int State
	{
		get { return fsmObject.State; }
		set { fsmObject.State = value; }
	}

	protected void Start()
	{
		foreach (StateMessages messages in stateMessages)
		{
			fsmObject.AddState(messages.stateId, MessageSender(messages.enterMessage), MessageSender(messages.execMessage), MessageSender(messages.exitMessage));
		}

		fsmObject.State = startState;
	}

	protected void Update()
	{
		fsmObject.Update();
	}

	protected FSMObject.Function MessageSender(string message)
	{
		if (string.IsNullOrEmpty(message))
		{
			return null;
		}

		return delegate(FSMObject self, float time)
		{
			gameObject.SendMessage(message, time, SendMessageOptions.DontRequireReceiver);
		};
	}
}
