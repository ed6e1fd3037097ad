using System;
namespace PELRIMEX.FPSDK.Implementation
{
	/// <summary>
	/// Carries the wrapper type whose static methods an engine binds to in place of its default
	/// wrapper.
	/// </summary>
	public class NativeLibrary
	{
		public NativeLibrary(Type Wrapper)
		{
			this.Wrapper = Wrapper;
		}

		public Type Wrapper
		{
			get;
			private set;
		}
	}
}
