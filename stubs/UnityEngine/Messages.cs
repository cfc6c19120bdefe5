// Part of the engine stand-in: finds a MonoBehaviour's message methods (any access level, inherited too) by
// reflection and calls them; an exception in a message is logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		// Methods of that name with no or one parameter, the most derived first.
		static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					if (m.IsVirtual && list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
					list.Add(m);
				}
			}
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				Type pt = ps[0].ParameterType;
				bool fits = value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value);
				if (fits && one == null) one = m;
			}
			if (hasValue && value != null) return one ?? none;
			return none ?? one;
		}

		internal static bool Has(Type type, string name) { return Find(type, name).Length > 0; }

		static object Invoke(MonoBehaviour target, MethodInfo m, object value)
		{
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// An engine message with no argument: Awake, Start, Update, ... Start may be a coroutine.
		internal static void Call(MonoBehaviour target, string name)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0) return;
			MethodInfo m = Pick(ms, null, false);
			if (m == null) return;
			object result = Invoke(target, m, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !target.destroyed && target.owner != null && target.owner.activeInHierarchy)
				Engine.StartCoroutine(target, routine, name);
		}

		// Calls the named method (Invoke, StartCoroutine by name, OnApplicationPause...); returns its result.
		internal static object CallByName(MonoBehaviour target, string name, object value, bool hasValue)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			MethodInfo m = ms.Length == 0 ? null : Pick(ms, value, hasValue || value != null);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Invoke(target, m, value);
		}

		// SendMessage: calls the method on every MonoBehaviour of an active object that has it.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo[] ms = Find(mb.GetType(), name);
				if (ms.Length == 0) continue;
				MethodInfo m = Pick(ms, value, value != null);
				if (m == null) continue;
				received = true;
				object result = Invoke(mb, m, value);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !mb.destroyed && mb.owner.activeInHierarchy) Engine.StartCoroutine(mb, routine, name);
			}
			return received;
		}
	}
}
