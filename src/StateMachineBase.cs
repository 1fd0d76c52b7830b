/*
 * Runs a state machine over any enum by reflection. ChangeState keeps the old state and binds the
 * new state's [State]Update and [State]FixedUpdate, which Unity's Update and FixedUpdate then
 * call. It then starts a coroutine that runs the old state's [State]Exit to its end, then the new
 * state's [State]Enter. Methods are found on the subclass by name, public or not; a missing method
 * is skipped.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A state machine over an enum: setting CurrentState runs the old state's [State]Exit, then the
/// new state's [State]Enter, as coroutines; [State]Update and [State]FixedUpdate run each frame.
/// </summary>
public class StateMachineBase : MonoBehaviour
{
	Enum currentState;
	protected Enum lastState;

	Action stateUpdate;
	Action stateFixedUpdate;

	public Enum CurrentState
	{
		get { return currentState; }
		set { ChangeState(value); }
	}

	public void ChangeState(Enum newState)
	{
		lastState = currentState;
		currentState = newState;
		// The per-frame handlers switch at once, so if Exit yields, the new state's Update runs
		// before its Enter.
		stateUpdate = StateAction(newState, "Update");
		stateFixedUpdate = StateAction(newState, "FixedUpdate");
		OnChangeState();
		StartCoroutine(RunTransition(lastState, newState));
	}

	IEnumerator RunTransition(Enum oldState, Enum newState)
	{
		IEnumerator exit = StateRoutine(oldState, "Exit");
		if(exit != null)
			yield return exit;
		IEnumerator enter = StateRoutine(newState, "Enter");
		if(enter != null)
			yield return enter;
	}

	MethodInfo StateMethod(Enum state, string suffix)
	{
		// On the first change there is no previous state, so no Exit runs.
		if(state == null)
			return null;
		return GetType().GetMethod(state.ToString() + suffix, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	IEnumerator StateRoutine(Enum state, string suffix)
	{
		MethodInfo method = StateMethod(state, suffix);
		// A method that does not return an IEnumerator still runs through Invoke, but nothing is
		// yielded for it.
		return method == null ? null : method.Invoke(this, null) as IEnumerator;
	}

	Action StateAction(Enum state, string suffix)
	{
		MethodInfo method = StateMethod(state, suffix);
		// Only void methods are bound, so an iterator named [State]Update is never called.
		return method == null || method.ReturnType != typeof(void) ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, method);
	}

	void Awake()
	{
		OnAwake();
	}

	void Update()
	{
		if(stateUpdate != null)
			stateUpdate();
	}

	void FixedUpdate()
	{
		if(stateFixedUpdate != null)
			stateFixedUpdate();
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnChangeState()
	{
	}
}
