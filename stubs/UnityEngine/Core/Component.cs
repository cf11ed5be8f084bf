// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour, ScriptableObject and StateMachineBehaviour (engine stand-in): message methods, coroutines and Invokes run by Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject?.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		internal override void destroyNow()
		{
			if (_destroyed) return;
			// Destroying a Transform on its own is silently ignored here, while Unity refuses it
			// with an error message.
			if (this is Transform && !_gameObject._dying) return;
			if (this is MonoBehaviour mb)
			{
				mb.deactivate();
				if (mb._awoken) Host.sendMessage(this, "OnDestroy");
				Host.cancelInvokes(mb, null);
			}
			if (!_gameObject._dying) _gameObject._components.Remove(this);
			base.destroyNow();
		}

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInParent(type, includeInactive); }

	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; (this as MonoBehaviour)?.enabledChanged(); }
		}
		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnabled;

		internal void activate()
		{
			if (!_awoken)
			{
				_awoken = true;
				Host.sendMessage(this, "Awake");
				if (_destroyed || !gameObject.activeInHierarchy) return;
			}
			if (enabled && !_onEnabled) { _onEnabled = true; Host.sendMessage(this, "OnEnable"); }
		}
		internal void deactivate()
		{
			if (_onEnabled) { _onEnabled = false; Host.sendMessage(this, "OnDisable"); }
			Host.stopCoroutines(this, null);
		}
		internal void enabledChanged()
		{
			if (!_awoken || _destroyed || !gameObject.activeInHierarchy) return;
			if (enabled && !_onEnabled) { _onEnabled = true; Host.sendMessage(this, "OnEnable"); }
			else if (!enabled && _onEnabled) { _onEnabled = false; Host.sendMessage(this, "OnDisable"); }
		}


		public Coroutine StartCoroutine(IEnumerator routine) { return Host.startCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = Host.callMethod(this, methodName, value, true) as IEnumerator;
			return e == null ? null : Host.startCoroutine(this, e, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Host.stopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { Host.stopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Host.stopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Host.stopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { Host.addInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.addInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.cancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Host.cancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Host.isInvoking(this, methodName); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Host.sendMessage(so, "Awake");
			Host.sendMessage(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		/// <summary>
		/// Only these two overrides exist here. Unity's StateMachineBehaviour also has
		/// OnStateUpdate, OnStateExit, OnStateMove, OnStateIK and OnStateMachineExit.
		/// </summary>
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}
}
