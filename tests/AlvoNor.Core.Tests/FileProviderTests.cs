/*
 * Builds a FileProvider over a temporary folder with an index given in code, and tests its
 * download decision and its index lookup without a stub server.
 */
namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The rules FileProvider's sync rests on, without a server.
    /// </summary>
    public class FileProviderTests
    {
        [Fact]
        public void DownloadIsNeededForAMissingFile_NotWithoutAServerChecksum_AndPathsMatchInAnyCase()
        {
            string local = Path.Combine(Path.GetTempPath(), "AlvoNorFiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(local, "Data"));
            File.WriteAllText(Path.Combine(local, "Data", "a.txt"), "a");
            var index = new[] { new PathWithCheckSum("Data/Sheet.PDF", new byte[] { 1 }) };
            using var provider = new FileProvider(local, "http://127.0.0.1:1/VentiCAD/", index);
            try
            {
                // A missing local file with a server checksum must be downloaded.
                Assert.True(provider.NeedsToDownloadFile("Data/missing.txt", new byte[] { 1 }));
                // With no server checksum the existing file is left alone.
                Assert.False(provider.NeedsToDownloadFile("Data/a.txt", null));
                // Lookup ignores case and returns the very index entry.
                Assert.Same(index[0], provider.GetPathWithCheckSum("data/sheet.pdf"));
                Assert.Null(provider.GetPathWithCheckSum("Data/Other.pdf"));
            }
            finally
            {
                // Removes the temporary folder recursively even when an assert fails.
                Directory.Delete(local, true);
            }
        }
    }
}
