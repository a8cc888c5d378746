/*
 * Imports LoadLibrary and GetProcAddress, so a native DLL can be loaded by path and its exports
 * then resolved by name from the returned module handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Cyrotor.Interop
{
    public static class Kernel32
    {
        internal const string Dll = "kernel32";

        [DllImport(Dll)]
        public static extern IntPtr LoadLibrary(string pathToDllFile);

        [DllImport(Dll)]
        public static extern IntPtr GetProcAddress(IntPtr module, string procName);
    }
}
