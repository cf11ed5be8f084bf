/*
 * Base classes that take over Unity's lifecycle messages: the sealed Awake, OnEnable, Start,
 * OnDisable and OnDestroy forward to overridable lower-case hooks, and their error-level Obsolete
 * marking stops subclass code from calling them. On the first construction of each concrete type,
 * reflection caches members marked with Invoke attributes and fields marked Required in static
 * dictionaries keyed by type. Awake checks or auto-finds the required fields before onAwake,
 * OnEnable schedules the attributed invokes after onEnable, and OnDisable cancels all invokes and
 * coroutines after onDisable. Helpers add delegate-based Invoke, real-time waits, restartable
 * coroutines and friend access to singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Base class for all MonoBehaviour scripts.  
/// </summary>
public abstract class GARRETRAMonoBehaviourBase : MonoBehaviour
{
	/// <summary>
	/// Declared abstract so the derived class must supply these messages and can seal its
	/// overrides.
	/// </summary>
	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected abstract void Awake ();

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected abstract void OnEnable ();

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected abstract void Start ();

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected abstract void OnDisable ();

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected abstract void OnDestroy ();
}

public class GARRETRAMonoBehaviour : GARRETRAMonoBehaviourBase
{
	#region EditorAttributes

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	protected class RequiredAttribute : Attribute
	{
		public RequiredAttribute(FindComponent findOption = FindComponent.None)
		{
			this.findOption = findOption;
		}

		/// <summary>
		/// The setter is private but FieldInfo below can still reset it, because FieldInfo is
		/// nested inside this attribute class.
		/// </summary>
		public FindComponent findOption { get; private set; }

		public struct FieldInfo
		{
			public System.Reflection.FieldInfo field;
			public RequiredAttribute attribute;

			public FieldInfo(System.Reflection.FieldInfo field, RequiredAttribute attribute)
			{
				// IsSubclassOf is false for Component itself, so a field typed exactly Component
				// also has its search turned off.
				if (!field.FieldType.IsSubclassOf(typeof(Component)) && attribute.findOption != FindComponent.None) {
					Debug.LogError(string.Format("Field {0} [{1}] in {2} cannot be searched for, because it's not a Component! Turning off auto-find.", field.Name, field.FieldType, field.ReflectedType));
					// Changes the cached attribute instance, so checkRequiredReferences later only
					// reports a missing reference instead of searching.
					attribute.findOption = FindComponent.None;
				}

				this.field = field;
				this.attribute = attribute;
			}
		}
	}

	/// <summary>
	/// MeansImplicitUse tells JetBrains tools that the marked methods are used, since they are only
	/// called by name through Invoke.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	[MeansImplicitUse]
	protected class InvokeAttribute : Attribute
	{
		/// <summary>
		/// One shared generator spreads the start delays of all repeating attributes.
		/// </summary>
		static readonly System.Random _random = new System.Random();

		public readonly float delay = 0;
		/// if interval>0, then InvokeRepeating is called with <paramref name="delay"/> & <paramref name="interval"/> after OnEnable.
		public readonly float interval = -1;

		public InvokeAttribute(float delay)
		{
			// A negative delay is clamped to 0; interval keeps its default of -1, so the method is
			// invoked once.
			this.delay = Mathf.Max(0, delay);
		}

		/// protected: use InvokeRepeatingAttribute for the repeating version
		protected InvokeAttribute(float delay, float interval)
		{
			this.interval = Mathf.Max(0, interval);

			// With a positive delay the result is at least 0.001. Otherwise it is random: for
			// interval 2 and delay -1, 0.001 + r * 1.999 lies between 0.001 and 2.0. An interval
			// clamped to 0 later counts as a single Invoke, because autoInvokeAttributedMembers
			// only repeats when interval is above 0.
			this.delay = delay > 0 ? Mathf.Max(0.001f,delay) : 0.001f + (float)_random.NextDouble() * (this.interval - 0.001f);
		}

		public struct MemberInfo
		{
			public System.Reflection.MemberInfo member;
			public InvokeAttribute attribute;
		}

	}
	/// <summary>
	/// Invokes the attributed method repeatedly after OnEnable.
	/// </summary>
	protected class InvokeRepeatingAttribute : InvokeAttribute
	{
		/// <summary>
		/// The default delay of -1 selects the random start spread in the base constructor.
		/// </summary>
		public InvokeRepeatingAttribute(float interval, float delay = -1) : base(delay, interval) { }
	}


	/// <summary>
	/// None means the field is only checked and reported when empty; every other value names where
	/// Awake searches for a component of the field's type.
	/// </summary>
	protected enum FindComponent
	{
		None,
		InObject,
		InChildren,
		InChildrenWithInactive,
		InParents,
		InParentsWithInactive
	}

	#endregion

	protected readonly Type thisType;

	static int _freeHashCode = 0;
	/// <summary>
	/// Each constructed instance takes the next number from the shared counter, so GetHashCode
	/// gives a per-object sequence number that does not depend on field values.
	/// </summary>
	readonly int _hashCode = _freeHashCode++;

	static HashSet<Type> _attributesChecked = new HashSet<Type>();
	static Dictionary<Type, List<InvokeAttribute.MemberInfo>> _autoInvokeMemebers = new Dictionary<Type, List<InvokeAttribute.MemberInfo>>(512);
	static Dictionary<Type, List<RequiredAttribute.FieldInfo>> _requiredFields = new Dictionary<Type, List<RequiredAttribute.FieldInfo>>(512);

	/// <summary>
	/// Keyed by the enumerator's ToString(), which for objects that do not override it is the type
	/// name; this lets ReStartCoroutine find the earlier run of the same coroutine method.
	/// </summary>
	Dictionary<string,IEnumerator> _reStartableCoroutines = new Dictionary<string, IEnumerator>();

	public GARRETRAMonoBehaviour()
	{
		thisType = GetType();

		// Can't access attributes at constructor (already null by unity)
		// So cache it in a static Dictionary
		if (_attributesChecked.Add(thisType))
		{
			// The scan runs only for the first instance of each concrete type, since HashSet.Add
			// returns false afterwards. A type without attributed members gets no dictionary
			// entry, so the lookups in Awake and OnEnable then do nothing.
			try
			{
				List<InvokeAttribute.MemberInfo> autoInvokeMemebers = null;

				// Private members declared in a base class are not returned by this call, so
				// attributes on them are not picked up for derived types.
				foreach (var info in thisType.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{

					if (info.IsDefined(typeof(InvokeAttribute), true))
					{
						var attribute = (InvokeAttribute)Attribute.GetCustomAttribute(info, typeof(InvokeAttribute));

						// Lists are created on the first match only.
						if (autoInvokeMemebers == null)
							_autoInvokeMemebers[thisType] = autoInvokeMemebers = new List<InvokeAttribute.MemberInfo>();

						autoInvokeMemebers.Add(new InvokeAttribute.MemberInfo()
						{
							member = info,
							attribute = attribute
						});
					}
				}

				List<RequiredAttribute.FieldInfo> requiredFields = null;

				foreach (var field in thisType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					if (field.IsDefined(typeof(RequiredAttribute), true))
					{
						var attribute = (RequiredAttribute)Attribute.GetCustomAttribute(field, typeof(RequiredAttribute));

						if (requiredFields == null)
							_requiredFields[thisType] = requiredFields = new List<RequiredAttribute.FieldInfo>();

						requiredFields.Add(new RequiredAttribute.FieldInfo(field, attribute));
					}
				}
			}
			catch (Exception e)
			{
				// The type stays in _attributesChecked after an exception, so it is not scanned
				// again and keeps whatever lists were filled before the failure.
				Debug.LogError(string.Format("Error while trying to cache attributes for GARRETRAMonoBehaviour of type {0}!", thisType), this);
				Debug.LogException(e, this);
			}
		}
	}

	public override int GetHashCode()
	{
		return _hashCode;
	}

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected sealed override void Awake()
	{
		// Required fields are filled before onAwake runs, so onAwake can already use auto-found
		// components.
		checkRequiredReferences();
		onAwake();
	}

	protected virtual void onAwake()
	{
	}

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected sealed override void OnEnable()
	{
		onEnable();
		// Attributed members are scheduled after onEnable, and again on every re-enable, because
		// OnDisable cancels all invokes.
		autoInvokeAttributedMembers();
	}

	protected virtual void onEnable()
	{
	}

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected sealed override void Start()
	{
		onStart();
	}

	protected virtual void onStart()
	{
	}

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected sealed override void OnDisable()
	{
		onDisable();

		// Runs after onDisable, so anything scheduled or started there is stopped as well.
		CancelInvoke();
		StopAllCoroutines();
	}

	protected virtual void onDisable()
	{
	}

	[Obsolete("This is made obsolete, so no-one calls the method from an inherited class!", true)]
	protected sealed override void OnDestroy()
	{
		onDestroy();
	}

	protected virtual void onDestroy()
	{
	}

	#region EditorImplementation

	private void checkRequiredReferences()
	{
		List<RequiredAttribute.FieldInfo> requiredFields;

		if (_requiredFields.TryGetValue(thisType, out requiredFields))
		{
			for (int i = 0 ; i < requiredFields.Count ; i++)
			{
				try
				{
					var info = requiredFields[i];

					// The cast lets Unity's overloaded equality treat destroyed objects as null; a
					// field value that is not a UnityEngine.Object makes the cast throw, and the
					// catch below logs that for this field alone.
					if ((UnityEngine.Object)info.field.GetValue(this) == null)
					{
						if (info.attribute.findOption != FindComponent.None)
						{
							Component component = null;

							switch (info.attribute.findOption)
							{
								case FindComponent.InObject:
									component = GetComponent(info.field.FieldType);
									break;
								case FindComponent.InChildren:
									component = GetComponentInChildren(info.field.FieldType);
									break;
								case FindComponent.InChildrenWithInactive:
									// The WithInactive variants use the overloads that include
									// inactive objects and take the first element, which may be on
									// this object itself.
									var componentsInChildren = GetComponentsInChildren(info.field.FieldType, true);

									if (componentsInChildren != null && componentsInChildren.Length > 0)
										component = componentsInChildren[0];

									break;
								case FindComponent.InParents:
									component = GetComponentInParent(info.field.FieldType);
									break;
								case FindComponent.InParentsWithInactive:
									var componentsInParent = GetComponentsInParent(info.field.FieldType, true);

									if (componentsInParent != null && componentsInParent.Length > 0)
										component = componentsInParent[0];

									break;
								default:
									throw new ArgumentOutOfRangeException();
							}

							if (component == null)
							{
								Debug.LogError(string.Format("Component {0} [{1}] is required, but was not found! AutoFindOption: {2}", info.field.Name, info.field.FieldType, info.attribute.findOption));
							}
							else
							{
								// Writes the found component into the field, so later Awakes on
								// this instance see it as set.
								info.field.SetValue(this, component);
							}
						}
						else
						{
							Debug.LogError(string.Format("Reference {0} [{1}] is required, but was not set on {2}!", info.field.Name, info.field.FieldType, this), this);
						}
					}
				}
				catch (Exception e)
				{
					// Catching per field lets the remaining required fields still be checked.
					Debug.LogError(string.Format("Exception happened in checkRequiredComponents ({0})!", requiredFields[i].field.Name), this);
					Debug.LogException(e, this);
				}
			}
		}
	}

	/// <summary>
	/// Members are called by name through Unity's string-based Invoke: for [InvokeRepeating(1f)]
	/// this is InvokeRepeating(name, random delay up to 1, 1); for [Invoke(2f)] it is a single
	/// Invoke(name, 2).
	/// </summary>
	private void autoInvokeAttributedMembers()
	{
		List<InvokeAttribute.MemberInfo> members;

		if (_autoInvokeMemebers.TryGetValue(thisType, out members))
		{
			for (int i = 0 ; i < members.Count ; i++)
			{
				var info = members[i];

				if (info.attribute.interval > 0)
				{
					InvokeRepeating(info.member.Name, info.attribute.delay, info.attribute.interval);
				}
				else
				{
					Invoke(info.member.Name, info.attribute.delay);
				}

			}
		}
	}

	#endregion

	public void Invoke(Action task, float time)
	{
		// Only the method name is passed, and Unity looks that name up on this component, so the
		// delegate has to point at a method of this object.
		Invoke(task.Method.Name, time);
	}

	public void InvokeRepeating(Action task, float time, float interval)
	{
		if (time == 0) {
			// A zero start delay is replaced with 0.001 seconds.
			time = 0.001f;
		}

		InvokeRepeating(task.Method.Name, time, interval);
	}

	public void InvokeRepeating(Action task, float interval)
	{
		// Use Random-time to avoid spikes
		InvokeRepeating(task, Random.Range(0.001f, interval), interval);
	}

	public void CancelInvoke(Action task)
	{
		CancelInvoke(task.Method.Name);
	}

	// waits for Time.unscaledTime which is realtime, i.e. not changed by e.g. setting Time.timeScale
	public YieldInstruction WaitForSecondsRT(float t)
	{
		// Goes through this class's StartCoroutine, so the wait is also recorded in
		// _reStartableCoroutines; yielding the returned Coroutine waits until it ends.
		return StartCoroutine(_waitForSecondsRTCo(t));
	}

	IEnumerator _waitForSecondsRTCo(float t)
	{
		// unscaledTime keeps advancing when Time.timeScale is 0, so the wait still finishes while
		// the game is paused.
		var endTime = Time.unscaledTime + t;

		while (Time.unscaledTime < endTime)
		{
			yield return null;
		}
	}

	/// Stores the IEnumerator in storage, and uses StartCoroutine to get & start it.
	protected Coroutine StartCoroutine(IEnumerator coroutine)
	{
		// A later coroutine with the same key replaces the stored one; entries are never removed.
		_reStartableCoroutines[coroutine.ToString()] = coroutine;

		return base.StartCoroutine(coroutine);
	}

	/// Stop a coroutine and cleans up it's data (like pooling for iterators)
	protected void StopCoroutine(IEnumerator coroutine)
	{
		// Dispose runs any pending finally blocks of an iterator; an IEnumerator that is not
		// IDisposable makes the cast throw.
		base.StopCoroutine(coroutine);
		((IDisposable)coroutine).Dispose();
	}

	/// St 'Re'start a coroutin
	protected Coroutine ReStartCoroutine(IEnumerator coroutine)
	{
		// Get a Reference to the already stored IEnumerator for this coroutine
		IEnumerator oldCoroutine;
		// Calling ReStartCoroutine(fadeCo()) twice finds the first enumerator under the same key
		// and stops it, so only the second run continues.
		if (_reStartableCoroutines.TryGetValue(coroutine.ToString(), out oldCoroutine))
		{
			// Stop the previous IEnumerator, to avoid multiple coroutines with the same function.
			if (oldCoroutine != null)
				StopCoroutine  (oldCoroutine);
		}

		// Start and set the new IEnumerator for this coroutine (and to stop it before a start next time).
		return StartCoroutine(coroutine);
	}

	// Friend access without naming the singleton class: instance<Company>(this).
	protected static S instance<S>(GARRETRAFriendSingleton<S>.Friend caller) where S : GARRETRAFriendSingleton<S>
	{
		// Forwards to the singleton's friend accessor.
		return GARRETRAFriendSingleton<S>.instance(caller);
	}

	// Same as instance<S>(this); throws InvalidCastException if this is no Friend of S.
	protected S get<S>() where S : GARRETRAFriendSingleton<S>
	{
		return instance<S>((GARRETRAFriendSingleton<S>.Friend)this);
	}

	public I GetInterfaceComponent<I>() where I : class
	{
		// The non-generic GetComponent accepts an interface type; the as cast yields null when
		// nothing matches.
		return GetComponent(typeof(I)) as I;
	}

	public static List<I> FindObjectsOfInterface<I>() where I : class
	{
		// FindObjectsOfType skips inactive objects, so behaviours on inactive objects are not
		// listed.
		MonoBehaviour[] monoBehaviours = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
		List<I> list = new List<I>();

		foreach (MonoBehaviour behaviour in monoBehaviours)
		{
			I component = behaviour as I;
			if (component != null)
			{
				list.Add(component);
			}
		}

		return list;
	}

	/// <summary>
	/// recursively searches up from this transform checking for component T on each object
	/// </summary>
	public T getComponentInParents<T>() where T : Component
	{
		// Starts at this object and walks up to the root, returning the nearest match; the loop
		// ends when parent is null above the root.
		for (Transform t = transform ; t ; t = t.parent)
		{
			var comp = t.GetComponent<T>();

			if (comp)
				return comp;
		}

		return null;
	}
}
