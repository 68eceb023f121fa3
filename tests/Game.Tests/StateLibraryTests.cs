/*
 * Tests StateMachine and WaitState using Recorded, a state that logs its Enter, Update and Exit
 * calls into a shared list. FramesUntil steps the engine by 0.1 s and then updates the machine,
 * returning the first frame, counted from 1, whose log holds the entry, or -1 after 100 frames.
 */
using System.Collections.Generic;
using System.IO;
using com.norronor;
using UnityEngine;
using Xunit;

public class StateLibraryTests
{
	class Recorded : State
	{
		public List<string> log;

		public Recorded(string id, StateMachine machine, List<string> log) : base(id, machine)
		{
			this.log = log;
		}

		public override void Enter() { log.Add("enter " + Id); }
		public override void Update() { log.Add("update " + Id); }
		public override void Exit() { log.Add("exit " + Id); }
	}

	static int FramesUntil(StateMachine machine, List<string> log, string entry)
	{
		for (int frame = 1; frame <= 100; frame++)
		{
			Engine.Step(0.1f);
			machine.Update();
			if (log.Contains(entry))
			{
				return frame;
			}
		}
		return -1;
	}

	[Fact]
	public void WaitStateHandsOverAfterItsTimeAndUnknownIdsChangeNothing()
	{
		Engine.Reset();
		StringWriter output = new StringWriter();
		Engine.Log = output;
		List<string> log = new List<string>();
		StateMachine machine = new StateMachine();
		machine.AddState(new WaitState("wait", machine, 0.25f, "next"));
		machine.AddState(new Recorded("next", machine, log));
		machine.ChangeState("wait");

		// 0.25 s at 0.1 s a frame: still waiting after 0.2, handing over when the time is below zero at 0.3.
		Assert.Equal(3, FramesUntil(machine, log, "enter next"));
		machine.Update();
		Assert.Equal(new[] { "enter next", "update next" }, log);

		// Changing to an unknown id logs that id and keeps the current state, which goes on
		// updating.
		machine.ChangeState("missing");
		machine.Update();
		Assert.Contains("missing", output.ToString());
		Assert.Equal("update next", log[log.Count - 1]);
		Engine.Log = null;
	}

	[Fact]
	public void ReenteringTheWaitStateRestartsTheWholeWait()
	{
		Engine.Reset();
		List<string> log = new List<string>();
		StateMachine machine = new StateMachine();
		machine.AddState(new WaitState("wait", machine, 0.25f, "next"));
		machine.AddState(new Recorded("next", machine, log));
		machine.ChangeState("wait");
		Engine.Step(0.1f);
		machine.Update();
		Engine.Step(0.1f);
		machine.Update();

		// The 0.2 s already waited is discarded, so re-entering still takes three frames to hand
		// over.
		machine.ChangeState("wait");
		Assert.Equal(3, FramesUntil(machine, log, "enter next"));
	}
}
