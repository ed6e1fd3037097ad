/*
 * Declares the accelerator operations: building and checking accelerator templates, searching a
 * gallery of native template pointers for a template, and allocating and freeing native
 * accelerator memory.
 */
using System;
namespace PELRIMEX.FPSDK.ACC
{
	public interface IAccelerator
	{
		byte[] Build(byte[] Template);

		bool Validate(byte[] AccelatorTemplate, bool FullCheck);

		RL[] Identify(AcceleratorSearchParams Params, byte[] Template, IntPtr[] Gallery, ref int ResultCount);

		IntPtr AllocateAccelerator(int Size);

		void FreeAccelerator(IntPtr pAccTemplate);
	}
}
