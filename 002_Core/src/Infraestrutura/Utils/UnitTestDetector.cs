/*
 * Reports whether an NUnit framework assembly is loaded in the current AppDomain, decided once
 * when the class is first used.
 */
using System;

namespace Core.Infraestrutura.Utils
{
    public static class UnitTestDetector
    {
        static bool _runningFromNUnit = false;

        /// <summary>
        /// The scan sees only assemblies loaded at that moment, and one loaded later does not
        /// change the stored result. FullName is lowercased first, so any casing of the name
        /// matches.
        /// </summary>
        static UnitTestDetector()
        {
            foreach (var ass in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (ass.FullName.ToLowerInvariant().StartsWith("nunit.framework"))
                {
                    _runningFromNUnit = true;
                    break;
                }
            }
        }

        public static bool IsRunningFromNUnit => _runningFromNUnit;
    }
}
