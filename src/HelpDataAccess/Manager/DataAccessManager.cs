using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using Intuit.Jalrato.Map.HelpSystem.HelpFileSystem;

namespace Intuit.Jalrato.Map.HelpSystem.HelpDataAccess.Manager
{
    public static class DataAccessManager
    {
        /// <summary>
        /// The help topic titles by hap id, shipped beside the plug-in's assembly.
        /// </summary>
        private const string TopicTitlesFile = "HelpTopicTitles.json";

        /// <summary>
        /// The title of the help topic for a screen's hap id, or empty when the file does not hold it.
        /// </summary>
        public static string GetTopicTitleFromHapId(string hapId)
        {
            // CodeBase, not Location: a host may load a shadow copy of the assembly without its files.
            string assemblyPath = new Uri(typeof(DataAccessManager).Assembly.CodeBase).LocalPath;
            string path = Path.Combine(Path.GetDirectoryName(assemblyPath), TopicTitlesFile);
            string content = FileSysAccess.ReadAllText(path);
            Dictionary<string, string> titles;
            try
            {
                titles = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(content);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                throw new DataAccessManagerSerializationException("Cannot read the topic titles in " + path, ex);
            }

            string title;
            return titles != null && titles.TryGetValue(hapId, out title) ? title : string.Empty;
        }
    }
}
