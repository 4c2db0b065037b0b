/*
 * Reads a manifest resource from the given assembly by joining namespace and file name with a dot,
 * and returns its whole text, or an empty string when no resource has that name.
 */
using System.IO;
using System.Reflection;

namespace Core.Infraestrutura.Utils
{
    public static class EmbeddedResource
    {
        public static string ReadString(Assembly assembly, string @namespace, string filename)
        {
            using (Stream stream = assembly.GetManifestResourceStream(@namespace + "." + filename))
            {
                if (stream == null)
                    return string.Empty;

                using var reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
        }
    }
}
