using System.IO;
using GTA.Native;

namespace CruelMasterMC.Common
{
    /// <summary>Small conversions the library's classes share.</summary>
    internal static class Shared
    {
        /// <summary>A hash as the int the natives take (its low 32 bits).</summary>
        internal static int Id(Hash hash) => unchecked((int)(ulong)hash);

        /// <summary>The mod writes paths with backslashes; use the platform's separator.</summary>
        internal static string LocalPath(string path) => path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
    }
}
