/*
 * Runs code under an activation context built from the Common Controls 6 manifest in the Windows
 * Forms assembly, so windows created meanwhile get themed controls. The context is made once per
 * process. Each instance activates it on construction and deactivates it on Dispose with the saved
 * cookie, so instances belong in using blocks. Because activations stack per thread, instances
 * must be disposed in reverse order, on the thread that created them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Tekla.Structural.Tedds.Expresso.Dialogs.Common
{
    public sealed class ThemingActivationContext : IDisposable
    {
        /// <summary>
        /// On non-NT platforms the context stays zero, and no kernel32 call is made.
        /// </summary>
        private static readonly IntPtr _context = Environment.OSVersion.Platform == PlatformID.Win32NT ? CreateContext() : IntPtr.Zero;
        private IntPtr _cookie;

        public ThemingActivationContext()
        {
            if (_context != IntPtr.Zero) {
                ActivateActCtx(_context, out _cookie);
            }
        }

        public void Dispose()
        {
            // The cookie stays zero when no context exists, so Dispose then does nothing.
            if (_cookie != IntPtr.Zero) {
                DeactivateActCtx(0, _cookie);
            }
        }

        private static IntPtr CreateContext()
        {
            // Windows Forms' dll holds a Common Controls 6 manifest as resource 101 (flag 8: ACTCTX_FLAG_RESOURCE_NAME_VALID).
            var actCtx = new ActCtx { Flags = 8, Source = typeof(Form).Assembly.Location, ResourceName = new IntPtr(101) };
            // Windows reads Size to check the structure, so it is set from the marshalled size
            // after the other fields.
            actCtx.Size = Marshal.SizeOf(actCtx);
            return CreateActCtxW(ref actCtx);
        }

        /// <summary>
        /// Field order and types mirror the native ACTCTXW layout; reordering breaks marshalling.
        /// </summary>
        private struct ActCtx
        {
            public int Size, Flags;
            [MarshalAs(UnmanagedType.LPWStr)] public string Source;
            public short ProcessorArchitecture, LangId;
            public IntPtr AssemblyDirectory, ResourceName, ApplicationName, Module;
        }

        [DllImport("kernel32")]
        private static extern IntPtr CreateActCtxW(ref ActCtx actCtx);

        [DllImport("kernel32")]
        private static extern bool ActivateActCtx(IntPtr actCtx, out IntPtr cookie);

        [DllImport("kernel32")]
        private static extern bool DeactivateActCtx(int flags, IntPtr cookie);
    }
}
