/*
 * Maps string event names to UnityEvents so callers can subscribe, unsubscribe and fire by name; a
 * named event is created on first subscription, and dispatching a name with no subscribers does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;


public class EventDispatcher {

	/// <summary>
	/// Shared event-name keys; any other string works the same way.
	/// </summary>
	public const string OPEN	= "open";
	public const string CLOSE	= "close";
	public const string COMPLETE	= "complete";
	public const string UPDATE	= "update";
	public const string CHANGE	= "change";
	public const string INIT	= "init";
	public const string CLICK	= "click";
	public const string CANCEL	= "cancel";
	public const string NEXT	= "next";
	public const string PREV	= "prev";


	/// <summary>
	/// One UnityEvent per event name, created lazily by AddEventListener.
	/// </summary>
	Dictionary<string, UnityEvent> eventDictionary;

	public EventDispatcher()
	{
		eventDictionary = new Dictionary<string, UnityEvent>();
	}

	public void AddEventListener(string eventName, UnityAction listener)
	{
		UnityEvent thisEvent = null;
		if(eventDictionary.TryGetValue(eventName, out thisEvent)) {
			thisEvent.AddListener(listener);
		} else {
			thisEvent = new UnityEvent();
			thisEvent.AddListener(listener);
			
			eventDictionary.Add(eventName, thisEvent);
		}
	}

	/// <summary>
	/// Unknown names are ignored.
	/// </summary>
	public void RemoveEventListener(string eventName, UnityAction listener) 
	{
		UnityEvent thisEvent = null;
		if(eventDictionary.TryGetValue(eventName, out thisEvent)) {
			thisEvent.RemoveListener(listener);
		}
	}

	/// <summary>
	/// Invokes every listener registered under the name; an unregistered name is a no-op.
	/// </summary>
	public void DispatchEvent(string eventName)
	{
		UnityEvent thisEvent = null;
		if(eventDictionary.TryGetValue(eventName, out thisEvent)) {
			thisEvent.Invoke();
		}
	}

}
