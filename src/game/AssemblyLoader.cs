/*
 * Tells whether a library is available, either as an assembly already loaded into the current app
 * domain or as a DLL file in the current working directory, and lists loaded assembly full names
 * filtered by prefix.
 */
using System.Collections.Generic;
using System.Reflection;

namespace game;

public class AssemblyLoader {
    
    public static bool Check(string simpleName) {
        // The loaded-assembly scan runs first, and the directory is searched with the pattern
        // name*.dll only when that scan finds nothing.
        return CheckAssemblyPresent(simpleName) || CheckDllPresent(simpleName + "*.dll");
    }

    public static bool CheckAssemblyPresent(string simpleName) {
        foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()) {
            if (assembly.FullName != null && assembly.FullName.StartsWith(simpleName)) {
                return true;
            }
        }
        return false;
    }

    public static bool CheckDllPresent(string dll) {
        var dInfo = new System.IO.DirectoryInfo(".");
        var files = dInfo.GetFiles(dll);
        return files.Length > 0;
    }

    public static List<string> ListAssembliesPresent(string simpleName = null) {
        var list = new List<string>();
        foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()) {
            if (string.IsNullOrWhiteSpace(simpleName) ||assembly.FullName != null && assembly.FullName.StartsWith(simpleName)) {
                list.Add(assembly.FullName);
            }
        }
        return list;
    }
}
