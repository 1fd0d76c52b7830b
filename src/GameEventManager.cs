/**
 * GameEventManager.cs
 * 2017.11.18
 **/

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 게임 이벤트 매니저.
/// </summary>
public class GameEventManager : Singleton<GameEventManager>
{
	// 참조 델리게이트.
	Dictionary<string, GameEventDelegate> delegateTable = new	Dictionary<string, GameEventDelegate>();
	// 참조 델리게이트 정보.
	Dictionary<object, List<DelegateInfo>> delegateInfoTable = new Dictionary<object, List<DelegateInfo>>();

	/// <summary>
	/// 델리게이트 참조 정보.
	/// </summary>
	private class DelegateInfo
	{
		public DelegateInfo()
		{}

		/// <summary>
		/// 델리게이트 주체 정보.
		/// </summary>
		/// <value>The owner.</value>
		public object Owner
		{
			get;
			set;
		}

		/// <summary>
		/// 델리게이트 정보.
		/// </summary>
		/// <value>D.</value>
		public GameEventDelegate D
		{
			get;
			set;
		}

		/// <summary>
		/// 이벤트 이름.
		/// </summary>
		/// <value>The name of the event.</value>
		public string EventName
		{
			get;
			set;
		}
	}

	public GameEventManager()
	{
	}

	public override void Init()
	{}

	/// <summary>
	/// 리셋.
	/// </summary>
	public void Reset()
	{
		delegateTable.Clear();
		delegateInfoTable.Clear();
	}

	/// <summary>
	/// 리스너 추가.
	/// </summary>
	/// <param name="gameEventName">Game event name.</param>
	/// <param name="gameEventDelegate">Game event delegate.</param>
	public static void AddListener(string gameEventName, GameEventDelegate gameEventDelegate)
	{
		// Every static entry point silently does nothing when the singleton instance is missing. A
		// null delegate is also ignored here.
		if (Singleton<GameEventManager>.Instance &&  gameEventDelegate !=  null)
		{
			if (!Singleton<GameEventManager>.Instance.delegateTable.ContainsKey(gameEventName))
			{
				// A null slot is created first so the Combine below always has a key to read.
				// Delegate.Combine(null, d) yields d.
				Singleton<GameEventManager>.Instance.delegateTable.Add(gameEventName,  null);
			}

			// This skips the add only when the stored delegate equals this one. If d is already
			// inside a chain of several, it is added again and will run twice per dispatch.
			if (Singleton<GameEventManager>.Instance.delegateTable[gameEventName] != gameEventDelegate)
			{
				Singleton<GameEventManager>.Instance.delegateTable[gameEventName] =
					(GameEventDelegate)System.Delegate.Combine(Singleton<GameEventManager>.Instance.delegateTable[gameEventName], gameEventDelegate);
			}

			// 주체 참조 대상 있을 경우.
			if (gameEventDelegate.Target != null)
			{
				// 설정된 참조 테이블에 없을 경우.
				if (!Singleton<GameEventManager>.Instance.delegateInfoTable.ContainsKey(gameEventDelegate.Target))
				{
					Singleton<GameEventManager>.Instance.delegateInfoTable[gameEventDelegate.Target] = new List<DelegateInfo>();
				}

				// One record is kept per registration, so RemoveListener(owner) can later undo
				// each name it subscribed to.
				DelegateInfo di = new DelegateInfo();
				di.Owner = gameEventDelegate.Target;
				di.D = gameEventDelegate;
				di.EventName = gameEventName;

				Singleton<GameEventManager>.Instance.delegateInfoTable[gameEventDelegate.Target].Add(di);
			}
		}
	}

	/// <summary>
	/// 리스너 제거.
	/// </summary>
	/// <param name="gameEventName">Game event name.</param>
	/// <param name="gameEventDelegate">Game event delegate.</param>
	public static void RemoveListener(string gameEventName, GameEventDelegate gameEventDelegate)
	{
		if (Singleton<GameEventManager>.Instance)
		{
			if (Singleton<GameEventManager>.Instance.delegateTable.ContainsKey(gameEventName))
			{
				// Delegate.Remove takes out the last matching occurrence. Removing the only
				// listener leaves null in the table, and DispatchEvent skips null.
				Singleton<GameEventManager>.Instance.delegateTable[gameEventName] = (GameEventDelegate)System.Delegate.Remove(Singleton<GameEventManager>.Instance.delegateTable[gameEventName], gameEventDelegate);
			}

			// 관계값 제거.
			if (gameEventDelegate.Target != null && Singleton<GameEventManager>.Instance.delegateInfoTable.ContainsKey(gameEventDelegate.Target))
			{
				List<DelegateInfo> dis = Singleton<GameEventManager>.Instance.delegateInfoTable[gameEventDelegate.Target];

				// The loop runs backward so removing entries does not skip the next item.
				for (int i = dis.Count - 1; i >= 0; --i)
				{
					if (dis[i].EventName == gameEventName && dis[i].D == gameEventDelegate)
					{
						dis.Remove(dis[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// 주체에 의해 설정된 모든 리스너 제거.
	/// </summary>
	/// <param name="owner">Owner.</param>
	public static void RemoveListener(object owner)
	{
		// This removes every subscription recorded for owner across all event names. The owner key
		// itself stays in the table with an empty list.
		if (Singleton<GameEventManager>.Instance && Singleton<GameEventManager>.Instance.delegateInfoTable.ContainsKey(owner))
		{
			// 관리중인 델리게이트 리스트.
			List<DelegateInfo> dis = Singleton<GameEventManager>.Instance.delegateInfoTable[owner];

			for (int i = dis.Count - 1; i >= 0; --i)
			{
				if (Singleton<GameEventManager>.Instance.delegateTable.ContainsKey(dis[i].EventName))
				{
					Singleton<GameEventManager>.Instance.delegateTable[dis[i].EventName] =
						(GameEventDelegate)System.Delegate.Remove(Singleton<GameEventManager>.Instance.delegateTable[dis[i].EventName], dis[i].D);
				}

				// 관계 제거.
				dis.Remove(dis[i]);
			}
		}
	}

	/// <summary>
	/// 이벤트 발생.
	/// </summary>
	/// <param name="baseEvent">Base event.</param>
	public static void DispatchEvent(BaseEvent baseEvent)
	{
		if (Singleton<GameEventManager>.Instance)
		{
			if (Singleton<GameEventManager>.Instance.delegateTable.ContainsKey(baseEvent.eventName))
			{
				GameEventDelegate d;
				d = Singleton<GameEventManager>.Instance.delegateTable[baseEvent.eventName];

				if (d != null)
				{
					// Each listener in the chain gets its own IEnumerator, and each one is run as a coroutine.
					foreach (GameEventDelegate single in d.GetInvocationList())
					{
						Singleton<GameEventManager>.Instance.StartCoroutine(single(baseEvent));
					}
				}
			}
		}
	}

	/// <summary>
	/// 대상 이벤트 딜레이 확인.
	/// </summary>
	/// <param name="baseEvent">Base event.</param>
	/// <param name="delay">Delay.</param>
	public static void DispatchEvent(BaseEvent baseEvent, float delay)
	{
		if (Singleton<GameEventManager>.Instance)
		{
			// Listeners are looked up when the delay ends, not now. Listeners added or removed
			// during the wait therefore affect whether this event is received.
			Singleton<GameEventManager>.Instance.StartCoroutine(WaitAndDispatch(baseEvent, delay));
		}
	}

	/// <summary>
	/// 대상 딜레이 이후 참조 실행.
	/// </summary>
	/// <param name="baseEvent">Base event.</param>
	/// <param name="delay">Delay.</param>
	private static IEnumerator WaitAndDispatch(BaseEvent baseEvent, float delay)
	{
		// WaitForSeconds uses scaled time, so a time scale of 0 holds the event back indefinitely.
		yield return new WaitForSeconds(delay);

		DispatchEvent(baseEvent);
	}
}
