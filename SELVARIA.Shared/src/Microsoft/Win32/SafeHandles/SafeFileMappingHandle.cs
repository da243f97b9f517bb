/*
 * Owns a native handle and closes it through kernel32 CloseHandle when the handle is released; the
 * base class treats zero and minus one as invalid, so those values are never passed to
 * CloseHandle.
 */
namespace Microsoft.Win32.SafeHandles
{
    using System;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Security;
    using System.Security.Permissions;

    [SuppressUnmanagedCodeSecurity, HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort=true)]
    internal sealed class SafeFileMappingHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("kernel32.dll", SetLastError=true, ExactSpelling=true), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        private static extern bool CloseHandle(IntPtr handle);
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true), ResourceExposure(ResourceScope.None)]
        internal SafeFileMappingHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            // A false result from CloseHandle reports a failed release to the runtime.
            return CloseHandle(this.handle);
        }
    }
}
