/*
 * Turns a module name plus an ordinal into a function name, or a name into an ordinal, by reading
 * that module's file from disk with NeFormat and searching its export list. Both Resolve overloads
 * go through GetModule. GetModule serves a per-name cache, or else locates the file with
 * FindModuleFilename and converts its exports with GetModuleExports. Only successful loads are
 * cached, so a module that is missing or exports nothing is searched for again on every call. A
 * failed lookup still returns a ResolvedName, with an empty FunctionName or an Ordinal of 0.
 */
using System.Collections.Generic;

namespace Win16NewExecutableFormatViewer
{
    public interface INameResolver
    {
        ResolvedName Resolve(string ModuleName, int Ordinal);
        ResolvedName Resolve(string ModuleName, string FunctionName);
    }

    public class ResolvedName
    {
        public string ModuleName;
        public string FunctionName;
        public int Ordinal;
    }

    public class CResolver : INameResolver
    {
        /// <summary>
        /// Consulted only when the module is not found in the working directory. It must be
        /// non-null by then, because the loop iterates it directly.
        /// </summary>
        public List<string> SearchPath;
        /// <summary>
        /// Keyed by the module name exactly as the caller passed it, so KERNEL is cached under
        /// KERNEL, not under the file name it maps to.
        /// </summary>
        public Dictionary<string, List<CExports>> ModuleCache = new Dictionary<string, List<CExports>>();
        public ResolvedName Resolve(string ModuleName, int Ordinal)
        {
            ResolvedName name = new ResolvedName();
            var module = GetModule(ModuleName);
            name.ModuleName = ModuleName;
            name.FunctionName = "";
            name.Ordinal = Ordinal;

            // The first export with a matching ordinal wins; with no match or no module,
            // FunctionName stays empty.
            if (module != null)
                foreach (var item in module)
                    if (item.Ordinal == Ordinal)
                    {
                        name.FunctionName = item.Name;
                        break;
                    }
            return name;
        }

        public ResolvedName Resolve(string ModuleName, string FunctionName)
        {
            ResolvedName name = new ResolvedName();
            var module = GetModule(ModuleName);
            name.ModuleName = ModuleName;
            name.FunctionName = FunctionName;
            // Stays 0 when the module or the name is not found.
            name.Ordinal = 0;

            if (module != null)
                foreach (var item in module)
                    if (item.Name == FunctionName)
                    {
                        name.Ordinal = item.Ordinal;
                        break;
                    }
            return name;
        }

        public class CExports
        {
            public string Name;
            public int Ordinal;
        }

        public List<CExports> GetModule(string ModuleName)
        {
            if (ModuleCache.ContainsKey(ModuleName))
                return ModuleCache[ModuleName];

            var path = FindModuleFilename(ModuleName, SearchPath);
            if (!string.IsNullOrWhiteSpace(path))
            {
                var exports = GetModuleExports(path);
                if (exports != null)
                {
                    ModuleCache[ModuleName] = exports;
                    return exports;
                }
            }
            return null;
        }

        private string FindModuleFilename(string ModuleName, List<string> SearchPath)
        {
            switch (ModuleName)
            {
                // KERNEL is looked up as the file KRNL386 instead.
                case "KERNEL":
                    ModuleName = "KRNL386";
                    break;
            }

            string path = "";
            // The working directory is tried first, then each SearchPath entry in order, with .dll
            // tried before .exe in every place. An empty string means nothing was found.
            if (System.IO.File.Exists(ModuleName + ".dll"))
                path = ModuleName + ".dll";
            else if (System.IO.File.Exists(ModuleName + ".exe"))
                path = ModuleName + ".exe";
            else
            {
                foreach (var spath in SearchPath)
                {
                    var candidate = System.IO.Path.Combine(spath, ModuleName);
                    if (System.IO.File.Exists(candidate + ".dll"))
                    {
                        path = candidate + ".dll";
                        break;
                    }
                    if (System.IO.File.Exists(candidate + ".exe"))
                    {
                        path = candidate + ".exe";
                        break;
                    }
                }
            }
            return path;
        }

        private List<CExports> GetModuleExports(string ModuleFullPath)
        {
            NeFormat ne = new NeFormat();
            ne.Load(System.IO.File.ReadAllBytes(ModuleFullPath), true);

            var exports = ne.GetExports();
            // A module with no exports yields null, which GetModule treats as a failed load.
            if (exports != null && exports.Count > 0)
            {
                List<CExports> list = new List<CExports>();
                foreach (var item in exports)
                {
                    var ex = new CExports();
                    ex.Name = item.Name;
                    ex.Ordinal = item.Ordinal;
                    list.Add(ex);
                }
                return list;
            }
            return null;
        }
    }
}
