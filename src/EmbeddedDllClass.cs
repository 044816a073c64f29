using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Releases the libraries embedded as resources to the temporary folder and loads them from there
    /// </summary>
    internal static class EmbeddedDllClass
    {
        /// <summary>
        /// Managed assemblies loaded by LoadDll(), by their simple name
        /// </summary>
        private static readonly Dictionary<string, Assembly> _loadedAssemblies = new Dictionary<string, Assembly>();

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string _fileName);

        /// <summary>
        /// Writes the embedded file to the temporary folder, unless the same file is there already
        /// </summary>
        internal static void ExtractEmbeddedDlls(string _dllName, byte[] _resourceBytes)
        {
            string filePath = Path.Combine(Program.GetTempFolder(), _dllName);

            try
            {
                if (!File.Exists(filePath) || !File.ReadAllBytes(filePath).SequenceEqual(_resourceBytes))
                {
                    File.WriteAllBytes(filePath, _resourceBytes);
                }
            }
            catch (Exception e)
            {
                // e.g. the file is in use by another instance
                WriteDebug.DeveloperMessage("Catching in ExtractEmbeddedDlls(): " + _dllName + " " + e);
            }
        }

        /// <summary>
        /// Loads a library from the temporary folder (name) or from a full path: a managed assembly
        /// is kept for Get(), any other file is loaded as native library
        /// </summary>
        internal static void LoadDll(string _dllName)
        {
            string filePath = Path.IsPathRooted(_dllName) ? _dllName : Path.Combine(Program.GetTempFolder(), _dllName);

            try
            {
                AssemblyName.GetAssemblyName(filePath);
                Assembly assembly = Assembly.LoadFile(filePath);
                _loadedAssemblies[assembly.GetName().Name] = assembly;
                return;
            }
            catch (BadImageFormatException)
            {
                // Not a managed assembly, try it as native library below
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in LoadDll(): " + _dllName + " " + e);
                return;
            }

            try
            {
                if (LoadLibrary(filePath) == IntPtr.Zero)
                {
                    WriteDebug.DeveloperMessage("LoadDll(): could not load " + _dllName + ", error " + Marshal.GetLastWin32Error());
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in LoadDll(): " + _dllName + " " + e);
            }
        }

        /// <summary>
        /// Returns the loaded assembly with the requested name, null if it was not loaded by LoadDll()
        /// </summary>
        internal static Assembly Get(string _assemblyName)
        {
            Assembly assembly;
            _loadedAssemblies.TryGetValue(new AssemblyName(_assemblyName).Name, out assembly);
            return assembly;
        }
    }
}
