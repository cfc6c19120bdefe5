// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass). There is no Java here: a Java class
// is answered by the stand-in C# type of the same simple name (for example a plug-in's bridge activity), whose
// static (CallStatic) or instance (Call) methods of that name are called by reflection. A class with no such
// stand-in throws AndroidJavaException, as a missing Java class does.
using System;
using System.Reflection;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
		internal readonly Type type;
		internal readonly object instance;

		internal AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			type = FindType(className);
			instance = Activator.CreateInstance(type, BindingFlags.Instance | Any, null, args ?? new object[0], null);
		}

		internal static Type FindType(string className)
		{
			string simple = className.Substring(className.LastIndexOfAny(new[] { '.', '$', '/' }) + 1);
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.FullName == className) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a == typeof(object).Assembly || a.FullName.StartsWith("System") || a.FullName.StartsWith("Microsoft")) continue;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == simple) return t;
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		static MethodInfo FindMethod(Type type, string name, object[] args, bool isStatic)
		{
			BindingFlags flags = Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			int count = args == null ? 0 : args.Length;
			foreach (MethodInfo m in type.GetMethods(flags))
				if (m.Name == name && m.GetParameters().Length == count) return m;
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + name);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args == null || args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
		}

		static T Cast<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T) return (T)value;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value.GetType(), value);
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public void Call(string methodName, params object[] args) { Invoke(FindMethod(type, methodName, args, false), instance, args); }
		public T Call<T>(string methodName, params object[] args) { return Cast<T>(Invoke(FindMethod(type, methodName, args, false), instance, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(FindMethod(type, methodName, args, true), null, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Cast<T>(Invoke(FindMethod(type, methodName, args, true), null, args)); }

		/// <summary>
		/// This does nothing here. In Unity, Dispose releases the underlying Java object reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindType(className), null) { }
	}
}
