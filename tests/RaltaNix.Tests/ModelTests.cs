/*
 * Checks FileModel's size and type text, and that UserModel's Clone keeps the user's ID.
 */
using System.IO;
using RaltaNix.Models;
using Xunit;

namespace RaltaNix.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// SetLength gives the file its size without writing any content. The random prefix keeps
        /// names unique, and the caller deletes the files.
        /// </summary>
        private static FileModel fileOfSize(string name, long size)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + name);
            using (var stream = File.Create(path))
                stream.SetLength(size);
            return new FileModel(false, path);
        }

        [Fact]
        public void FileSizeSwitchesUnitAtEachPowerOf1024()
        {
            // 1023 stays in bytes, 1536 / 1024 = 1.5 KB, and 1048576 = 1024 × 1024 gives 1.0 MB.
            // The expected text goes through string.Format, so it uses the current culture's
            // decimal separator.
            var bytes = fileOfSize("a.pdf", 1023);
            var kilobytes = fileOfSize("b.pdf", 1536);
            var megabytes = fileOfSize("c.pdf", 1048576);

            Assert.Equal("1023 B", bytes.FileSize);
            Assert.Equal(string.Format("{0:F1} KB", 1.5), kilobytes.FileSize);
            Assert.Equal(string.Format("{0:F1} MB", 1.0), megabytes.FileSize);

            foreach (var file in new[] { bytes, kilobytes, megabytes })
                File.Delete(file.FilePath);
        }

        [Fact]
        public void FileTypeIsTheUppercaseExtensionOrEmpty()
        {
            Assert.Equal("PDF", new FileModel(false, "report.pdf").FileType);
            // Only the last extension counts, so report.pdf.yk gives YK.
            Assert.Equal("YK", new FileModel(false, "report.pdf.yk").FileType);
            Assert.Equal(string.Empty, new FileModel(false, "README").FileType);
        }

        [Fact]
        public void CloneKeepsTheUserIDSoBothAssociateListsFindIt()
        {
            var user = new UserModel(false, "Ada", "Lovelace", "ada@example.com", "123");
            var clone = (UserModel)user.Clone();
            var other = new UserModel(false, "Alan", "Turing", "alan@example.com", "456");

            Assert.Equal(user.userID, clone.userID);
            Assert.NotEqual(user.userID, other.userID);
        }
    }
}
