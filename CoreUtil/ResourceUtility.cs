using System.IO;
using System.Reflection;

namespace CoreUtil
{
    /// <summary>
    /// Reads resources embedded in an assembly.
    /// </summary>
    public static class ResourceUtility
    {
        /// <summary>
        /// Gets the text of the embedded resource with that name, or null when the assembly has none.
        /// </summary>
        public static string GetFromResources(string resourceName, Assembly assembly)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return null;
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }
    }
}
