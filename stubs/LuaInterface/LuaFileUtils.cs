// Stand-in for tolua's LuaInterface, written on MoonSharp: finds Lua files in the search paths.
using System.Collections.Generic;
using System.IO;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        protected static LuaFileUtils instance;
        private readonly List<string> mSearchPaths = new List<string>();

        /// <summary>
        /// The shared instance; a subclass installs itself by setting instance in its ctor.
        /// </summary>
        public static LuaFileUtils Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LuaFileUtils();
                }
                return instance;
            }
        }

        public void AddSearchPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && !mSearchPaths.Contains(path))
            {
                mSearchPaths.Add(path);
            }
        }

        /// <summary>
        /// Bytes of fileName (".lua" appended when missing) from the first search path holding it,
        /// or of the file itself when the name is a rooted path; null when not found.
        /// </summary>
        public virtual byte[] ReadFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            if (!fileName.EndsWith(".lua"))
            {
                fileName += ".lua";
            }
            foreach (string dir in mSearchPaths)
            {
                string path = Path.Combine(dir, fileName);
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }
            }
            return Path.IsPathRooted(fileName) && File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
        }
    }
}
