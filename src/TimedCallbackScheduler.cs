/*
 * Runs registered callbacks from one shared timer, and each tick invokes every callback with its
 * own state object. The timer period is lowered when a registration brings a smaller interval, so
 * intervals act only as a bound on how often ticks come. Register and Unregister edit the table
 * under m_SyncRoot, while TimerProc iterates a copy so callbacks run outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BosMon.Exceptions;

internal sealed class TimedCallbackScheduler
{
	private sealed class CallbackEntry
	{
		public readonly object State;
		public readonly int Interval;
		
		public CallbackEntry(object _state, int _interval)
		{
			State = _state;
			Interval = _interval;
		}
	}
	
	private Timer m_Timer;
	private int m_Interval;
	/// <summary>
	/// Set to 1 while a tick runs; a tick that finds it set returns at once, so slow callbacks
	/// never overlap.
	/// </summary>
	private int m_Processing;
	
	private Dictionary<StateChangedCallback, CallbackEntry> m_Nodes = new Dictionary<StateChangedCallback, CallbackEntry>();
	private object m_SyncRoot = new object();

	public TimedCallbackScheduler()
	{
	}

	private int GetMinInterval()
	{
		int min_interval = Int32.MaxValue;
		foreach(CallbackEntry node in m_Nodes.Values)
		{
			if(min_interval > node.Interval)
				min_interval = node.Interval;
		}
		
		return min_interval;
	}
	
	public void Register(StateChangedCallback _func, object _state, int _interval)
	{
		// Intervals must exceed 1000 ms; 1000 itself is refused.
		if(_interval <= 1000)
			throw new BosMonArgumentException("Update interval is too small");
		
		lock(m_SyncRoot)
		{
			// Dictionary.Add throws if this callback is already registered.
			m_Nodes.Add(_func, new CallbackEntry(_state, _interval));
			int min_interval = GetMinInterval();
			
			if(m_Nodes.Count == 1)
			{
				m_Interval = min_interval;
				StartTimer();
				return;
			}
			
			// The timer is rebuilt only to shorten the period: with 5000 running, a new 2000
			// restarts it at 2000, while a new 8000 leaves it at 5000.
			if(min_interval < m_Interval)
			{
				StopTimer();
				m_Interval = min_interval;
				StartTimer();
			}
		}
	}
	
	public void Unregister(StateChangedCallback _func)
	{
		lock(m_SyncRoot)
		{
			// Removing the last callback disposes the timer; otherwise the current period is kept.
			m_Nodes.Remove(_func);
			
			if(m_Nodes.Count == 0)
			{
				StopTimer();
				return;
			}
		}
	}
	
	private void TimerProc(object _data)
	{
		if(Interlocked.CompareExchange(ref m_Processing, 1, 0) != 0)
			return;
		
		try
		{
			Dictionary<StateChangedCallback, CallbackEntry> nodesCopy;
			lock(m_SyncRoot)
			{
				nodesCopy = new Dictionary<StateChangedCallback, CallbackEntry>(m_Nodes);
			}

			foreach(KeyValuePair<StateChangedCallback, CallbackEntry> t in nodesCopy)
				t.Key(t.Value.State);
		}
		finally
		{
			m_Processing = 0;
		}
	}
	
	private void StartTimer()
	{
		// Due time equals the period, so the first tick comes one full interval after start.
		if(m_Timer == null)
			m_Timer = new Timer(TimerProc, null, m_Interval, m_Interval);
	}
	
	private void StopTimer()
	{
		if(m_Timer != null)
		{
			m_Timer.Dispose();
			m_Timer = null;
		}
	}
}
