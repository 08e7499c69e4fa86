// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass). There is no Java
// here: calls do nothing and give default values, except that a call asking for an
// AndroidJavaObject gives a blank one (so chained calls keep going and end in a default value).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

		internal string ClassName { get; private set; }

		static T Blank<T>(string className)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
				return (T)(object)Activator.CreateInstance(typeof(T), new object[] { className, new object[0] });
			return default(T);
		}

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return Blank<T>(methodName); }

		public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(methodName); }

		public T GetStatic<T>(string fieldName) { return Blank<T>(fieldName); }

		public void Set<T>(string fieldName, T val) { }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
