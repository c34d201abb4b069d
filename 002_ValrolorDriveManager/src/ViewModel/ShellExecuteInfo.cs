/*
 * Serializable structure with public fields in the order of the Win32 SHELLEXECUTEINFO structure;
 * handles and pointers are IntPtr, so their size follows the process bitness.
 */
using System;

namespace Valrolor.DriveManager.ViewModel
{
    [Serializable]
    public struct ShellExecuteInfo
    {
        public int Size;
        public uint Mask;
        public IntPtr hwnd;
        public string Verb;
        public string File;
        public string Parameters;
        public string Directory;
        public uint Show;
        public IntPtr InstApp;
        public IntPtr IDList;
        public string Class;
        public IntPtr hkeyClass;
        public uint HotKey;
        public IntPtr Icon;
        public IntPtr Monitor;
    }
}
