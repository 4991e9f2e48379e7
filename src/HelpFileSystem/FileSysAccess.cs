/*
 * Reads a file's text and turns I/O and permission failures into FileSysAccessException naming the
 * path. It also declares the exception that DataAccessManager throws when the titles JSON cannot
 * be parsed.
 */
using System;
using System.IO;

namespace Intuit.Jalrato.Map.HelpSystem.HelpFileSystem
{
    /// <summary>
    /// Reads the plug-in's data files; a file that cannot be read gives FileSysAccessException.
    /// </summary>
    public static class FileSysAccess
    {
        public static string ReadAllText(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A missing file or folder throws an IOException subtype, so it is wrapped here;
                // other exceptions, such as ArgumentException for a malformed path, pass through
                // unchanged.
                throw new FileSysAccessException("Cannot read " + path, ex);
            }
        }
    }

    public class FileSysAccessException : Exception
    {
        public FileSysAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class DataAccessManagerSerializationException : Exception
    {
        public DataAccessManagerSerializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
