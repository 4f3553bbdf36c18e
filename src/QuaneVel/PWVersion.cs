using System.Resources;
using System.Runtime.CompilerServices;

namespace QuaneVel
{
    /// <summary>
    /// Version and naming constants for this assembly, kept in one place.
    /// </summary>
    internal static class PWVersion
    {
        public const string CVERSION = "5.0.5.31";
        public const string CCOMPANY = "QuaneVel Consortium e.V.";
        public const string CPRODUCT = "QuaneVel 5.0";
        public const string CCOPYRIGHT = "Copyright © QuaneVel Consortium e.V.";
    }
}
