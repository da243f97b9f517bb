using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.Win32.SafeHandles
{
    /// <summary>
    ///   <see cref="SafeHandle" /> wrapper for memory allocated by a native function call 
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    internal sealed class SafeLocalMemHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        ///   Initilizes a new instance of the SafeLocalMemHandle class.
        /// </summary>
        internal SafeLocalMemHandle()
            : base(ownsHandle: true)
        {
        }

        /// <summary>
        ///   Initilizes a new instance of the SafeLocalMemHandle class.
        /// </summary>
        /// <param name="existingHandle"> Pre-existing handle to memory to be owned by the SafeHandle </param>
        /// <param name="ownsHandle"> Whether or not the safe handle owns memory and is required to release it </param>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        internal SafeLocalMemHandle(IntPtr existingHandle, bool ownsHandle)
            : base(ownsHandle)
        {
            // When ownsHandle is false, ReleaseHandle is never called, so the caller stays
            // responsible for freeing this memory.
            SetHandle(existingHandle);
        }

        /// <summary>
        /// Runs at most once, and only for a handle other than zero or minus one.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            // The memory must come from an allocator whose blocks FreeHGlobal can release.
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}
