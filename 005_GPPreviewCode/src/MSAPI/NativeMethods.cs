/*
 * Wraps a GDI bitmap handle in a SafeHandle so the runtime releases it: release calls
 * HandleCollector.Remove for the GDI type, then DeleteObject, and reports DeleteObject's result.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;

namespace MSAPI
{
	public sealed class NativeMethods
	{
		public const int WS_EX_TOPMOST = 0x00000008;		

		private NativeMethods()
		{}

		internal class BitmapHandle : SafeHandle
		{
			/// <summary>
			/// Starts with a zero handle and owns it, so release runs once a real handle is set.
			/// </summary>
			[System.Security.SecurityCritical]
			[System.Security.SecurityTreatAsSafe]
			internal BitmapHandle() : base(IntPtr.Zero, true)
			{

			}

			public HandleRef MakeHandleRef(object wrapper) { return new HandleRef(wrapper, handle); }

			[System.Security.SecurityCritical]			
			protected override bool ReleaseHandle()
			{
				HandleCollector.Remove(handle, CommonHandles.GDI);
				return UnsafeNativeMethods.DeleteObject(handle);
			}
			internal virtual int HandleCollectorType
			{
				get { return CommonHandles.GDI; }
			}
						
			/// <summary>
			/// A zero handle counts as invalid, so ReleaseHandle is skipped when none was set.
			/// </summary>
			public override bool IsInvalid
			{
				[System.Security.SecurityTreatAsSafe]
				[System.Security.SecurityCritical]
				get { return handle == IntPtr.Zero; }
			}
		}
	}
}
