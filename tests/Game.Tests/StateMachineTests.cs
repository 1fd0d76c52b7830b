/*
 * Tests a state machine component on a stepped engine loop. Setting CurrentState runs the new
 * state's Enter coroutine up to its first yield at once. EngineLoop.Step and EngineLoop.Run then
 * advance frames and game time, so coroutines resume and the current state's Update runs. The
 * constructor resets the loop before each test. The assembly attribute turns off parallel tests,
 * so tests never share that static loop at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StateMachineTests
{
	public class Machine : StateMachineBase
	{
		public enum State { First, Second }
		public readonly List<string> log = new List<string>();

		IEnumerator FirstEnter() { log.Add("FirstEnter"); yield return new WaitForSeconds(1f); log.Add("FirstEnter+1s"); }
		IEnumerator FirstExit() { log.Add("FirstExit"); yield return null; log.Add("FirstExit+frame"); }
		void FirstUpdate() { log.Add("FirstUpdate"); }
		IEnumerator SecondEnter() { log.Add("SecondEnter"); yield break; }
	}

	public StateMachineTests() { EngineLoop.Reset(); }

	[Fact]
	public void ChangingStateRunsOldExitThenNewEnterAndOnlyTheCurrentUpdate()
	{
		Machine m = new GameObject("m").AddComponent<Machine>();
		m.CurrentState = Machine.State.First;
		Assert.Equal(new[] { "FirstEnter" }, m.log);
		EngineLoop.Step();
		Assert.Equal("FirstUpdate", m.log[1]);

		m.log.Clear();
		m.CurrentState = Machine.State.Second;
		// Exit also runs to its first yield at once, and SecondEnter waits until FirstExit has
		// finished on the next step.
		Assert.Equal(new[] { "FirstExit" }, m.log);
		EngineLoop.Step();
		Assert.Equal(new[] { "FirstExit", "FirstExit+frame", "SecondEnter" }, m.log);
		Assert.Equal(Machine.State.Second, m.CurrentState);
	}

	[Fact]
	public void WaitForSecondsResumesAfterItsGameTime()
	{
		Machine m = new GameObject("m").AddComponent<Machine>();
		m.CurrentState = Machine.State.First;
		// A further 0.2 s brings the total to 1.1 s, past the 1 s wait.
		EngineLoop.Run(0.9f);
		Assert.DoesNotContain("FirstEnter+1s", m.log);
		EngineLoop.Run(0.2f);
		Assert.Contains("FirstEnter+1s", m.log);
	}
}
