/*
 * Tests the data helpers against real resources: the titles file beside the assembly, the
 * current-user registry and the OS data protection. The tests change shared state: the titles file
 * is corrupted, deleted and then restored, and the TopicID registry value is left empty.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Intuit.Jalrato.Map.HelpSystem.HelpDataAccess.Manager;
using Intuit.Jalrato.Map.HelpSystem.HelpFileSystem;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Configuration;
using Xunit;

namespace Intuit.Jalrato.Map.HelpSystem.Tests
{
    public class ProductDataTests
    {
        /// <summary>
        /// Built the same way as the path GetTopicTitleFromHapId reads, so the tests edit the very
        /// file it loads.
        /// </summary>
        private static readonly string sTitlesPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DataAccessManager).Assembly.CodeBase).LocalPath), "HelpTopicTitles.json");

        [Fact]
        public void TitleComesFromTheShippedFileAndAnUnknownIdGivesEmpty()
        {
            // Depends on the shipped file mapping this id to this title.
            Assert.Equal("Create an invoice", DataAccessManager.GetTopicTitleFromHapId("HAP_CREATE_INVOICE"));
            Assert.Equal(string.Empty, DataAccessManager.GetTopicTitleFromHapId("HAP_NOT_SHIPPED"));
        }

        [Fact]
        public void MissingOrCorruptTitlesFileThrowsTheExceptionsTheViewerWarnsFor()
        {
            // The content is saved first and written back in finally, so the file is restored even
            // when an assertion fails.
            string saved = File.ReadAllText(sTitlesPath);
            try
            {
                // Text that is not JSON makes deserialization fail, and that failure surfaces as
                // the wrapping exception.
                File.WriteAllText(sTitlesPath, "{ not json");
                Assert.Throws<DataAccessManagerSerializationException>(() => DataAccessManager.GetTopicTitleFromHapId("HAP_CREATE_INVOICE"));

                // With the file gone, reading fails with FileNotFoundException, an IOException,
                // which FileSysAccess wraps before any parsing.
                File.Delete(sTitlesPath);
                Assert.Throws<FileSysAccessException>(() => DataAccessManager.GetTopicTitleFromHapId("HAP_CREATE_INVOICE"));
            }
            finally
            {
                File.WriteAllText(sTitlesPath, saved);
            }
        }

        [Fact]
        public void StoredValueReadsBackAndAClearedValueReadsEmpty()
        {
            ValueRetriever values = ValueRetriever.GetInstance();
            // The entity and the asterisk are stored and read back unchanged.
            values.UpdateStringValue("TopicID", "Some&amp;Topic *");
            Assert.Equal("Some&amp;Topic *", values.GetStringValue("TopicID"));

            // An empty string is still stored as a value, and it reads back empty, just as a
            // missing value would.
            values.UpdateStringValue("TopicID", "");
            Assert.Equal(string.Empty, values.GetStringValue("TopicID"));
        }

        [Fact]
        public void EncryptedLicenseNumberDecryptsForTheCurrentUser()
        {
            // Decrypts instead of comparing ciphertext, because protected output differs from call
            // to call; Unprotect succeeds only for the same user.
            string encrypted = Encryption.GetInstance().GetEncryptedLicenseNumber("1234-5678");
            byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser);
            Assert.Equal("1234-5678", Encoding.UTF8.GetString(plain));
        }
    }
}
