using System;
using System.Reflection;
namespace PELRIMEX.FPSDK.Implementation
{
	/// <summary>
	/// Binds a delegate to a static method of a wrapper type by name; the DllImport methods are
	/// internal, so non-public methods are found too.
	/// </summary>
	internal static class DynamicDelegateBuilder
	{
		public static T GetMethod<T>(Type wrapper, string name) where T : class
		{
			MethodInfo method = wrapper.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			return (T)(object)Delegate.CreateDelegate(typeof(T), method);
		}
	}
}
