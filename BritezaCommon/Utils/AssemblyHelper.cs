using System;
using System.Linq;

namespace Briteza.Common.Utils
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// True when an NUnit framework assembly is loaded in this process.
        /// </summary>
        public static bool IsRunningFromNUnit =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Any(assembly => assembly.FullName.StartsWith("nunit.framework", StringComparison.OrdinalIgnoreCase));
    }
}
