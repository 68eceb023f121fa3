/*
 * Checks the state machine base class and the effect and bullet pools on their own. The machine
 * test logs each enter, exec and exit callback with the master time. The pool test empties a pool,
 * frees one effect and takes it back.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// An empty subclass, so the generic base runs with int state ids.
	/// </summary>
	class Machine : DALTETEC.Core.FSM.Object<Machine, int>
	{
	}

	[Fact]
	public void MachineExitsThenEntersWithMasterTimeAndToleratesUnregisteredStates()
	{
		Engine.Reset();
		new GameObject("Time").AddComponent<TimeManager>();
		List<string> log = new List<string>();
		Machine machine = new Machine();
		foreach (int id in new[] { 1, 2 })
		{
			machine.AddState(id,
				delegate(Machine self, float time) { log.Add("enter " + id + " " + time.ToString("0.0")); },
				delegate(Machine self, float time) { log.Add("exec " + id); },
				delegate(Machine self, float time) { log.Add("exit " + id + " " + time.ToString("0.0")); });
		}
		machine.State = 1;
		for (int i = 0; i < 5; i++)
		{
			Engine.Step(0.1f);
		}
		machine.Update();
		machine.State = 2;
		machine.State = 7;
		machine.Update();
		machine.State = 1;

		// Trace: state 1 enters at 0.0. Five 0.1 steps bring the time to 0.5, and Update runs exec
		// 1. Switching to 2 exits 1 and enters 2 at 0.5. Between enter 2 and the final enter 1,
		// only one exit 2 appears, so the unregistered 7 neither throws nor logs anything of its
		// own.
		Assert.Equal(new[] { "enter 1 0.0", "exec 1", "exit 1 0.5", "enter 2 0.5", "exit 2 0.5", "enter 1 0.5" }, log);
	}

	[Fact]
	public void EffectPoolsHandOutEachFreeEffectOnceUntilItFinishes()
	{
		Play.Run("frames 2\n");
		EffectsManager effects = EffectsManager.Instance;
		List<GameObject> taken = new List<GameObject>();
		GameObject effect;
		while ((effect = effects.GetUnusedEffect(EffectsManager.EffectType.EnemyExplosion)) != null)
		{
			Assert.DoesNotContain(effect, taken);
			taken.Add(effect);
		}
		Assert.Equal(4, taken.Count);

		// Freeing the third effect makes it, and only it, available again.
		effects.EffectFinshed(taken[2]);
		Assert.Same(taken[2], effects.GetUnusedEffect(EffectsManager.EffectType.EnemyExplosion));
		Assert.Null(effects.GetUnusedEffect(EffectsManager.EffectType.EnemyExplosion));
		Assert.NotNull(BulletManager.Instance.GetUnusedEnemyBullet());
	}
}
