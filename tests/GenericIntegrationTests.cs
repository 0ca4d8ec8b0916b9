/*
 * Drives GenericIntegration in the host's order: each test calls Start, which runs Init with six
 * arguments and then SetRegistration, and then checks a single behaviour. Exports are written as
 * real files into a temporary folder for each instance, so the tests that read files use the
 * export path passed to Init. The checks cover argument parsing, the package descriptions for each
 * ID, ShowWizard's error messages, the final XML, the compressed upload files and the filer built
 * from the export. That includes falling back to the current time when the reporting date is
 * absent or unparsable.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using Syvetix.GSUtils;
using Syvetix.Registration;
using Xunit;

namespace Syvetix.GenericIntegration.Tests
{
    public class GenericIntegrationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder
        /// and its export.xml cannot collide with another test's.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "gi-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every call writes the same export.xml, so a later call overwrites the earlier one; tests
        /// do this only after the earlier export has been used.
        /// </summary>
        private string WriteExport(string xml)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "export.xml");
            File.WriteAllText(path, xml);
            return path;
        }

        // As the host does it: Init with six arguments, then SetRegistration.
        private static GenericIntegration Start(string id, string xmlpath)
        {
            GenericIntegration gi = new GenericIntegration();
            // The arguments, in order, are the package ID, "0", the company ID, the company name,
            // the zip code and the export path.
            gi.Init(new string[] { id, "0", "42", "Acme Ltd", "02134", xmlpath });
            gi.SetRegistration(new RegistrationInfo());
            return gi;
        }

        [Fact]
        public void Init()
        {
            GenericIntegration gi = Start("exact", "/data/export.xml");
            Assert.Equal("Acme Ltd", gi.CompanyName);
            Assert.Equal("Acme Ltd", gi.DisplayName);
            Assert.Equal("42", gi.CompanyID);
            // The zip code is an int, so the leading zero of "02134" is lost.
            Assert.Equal(2134, gi.ZipCode);
            // The company ID and the export path are joined with CRLF.
            Assert.Equal("companyid:42\r\nxmlpath:/data/export.xml", gi.ExtraInformation);

            // Assert.Throws needs the exact type, so five arguments give a plain Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => new GenericIntegration().Init(new string[] { "exact", "0", "42", "Acme Ltd", "02134" }));
            // An unsupported package ID is refused somewhere in Start with a user-facing message.
            Assert.Throws<UserFriendlyException>(() => Start("quickpay", "/data/export.xml"));
        }

        [Fact]
        public void PackageDescription()
        {
            // A null export path is enough for tests that never read the export.
            GenericIntegration exact = Start("EXACT", null);
            Assert.True(exact.SupportsPackage("EXACT"));
            Assert.Equal("ExactCenter", exact.UpdateKey);
            Assert.Equal("Exact Software", exact.PackageDisplayName);
            Assert.Equal(new[] { "W2", "T4", "T4A" }, exact.SupportedForms);

            GenericIntegration loki = Start("loki", null);
            Assert.Equal("LOKI", loki.UpdateKey);
            Assert.Equal("Dynamics AX Filing Center", loki.PackageDisplayName);
            Assert.Equal(new[] { "RL1", "W2", "T4", "T4A" }, loki.SupportedForms);

            // A plug-in started for loki does not claim the quickpay package.
            Assert.False(loki.SupportsPackage("quickpay"));
        }

        [Fact]
        public void RegistrationIsForPackage()
        {
            GenericIntegration gi = Start("exact", null);
            // Package ID 216 matches the exact package, and 2 does not.
            Assert.True(gi.RegistrationIsForPackage(216, "vendor", "name", "1.0"));
            Assert.False(gi.RegistrationIsForPackage(2, "vendor", "name", "1.0"));
        }

        [Fact]
        public void ShowWizard()
        {
            Start("exact", WriteExport("<Export><ReportingDate Value=\"2025-12-31\" /></Export>")).ShowWizard();

            UserFriendlyException missing = Assert.Throws<UserFriendlyException>(() => Start("exact", Path.Combine(folder, "none.xml")).ShowWizard());
            Assert.Equal("Before you can file your data, you must first export that data.", missing.Message);

            // A malformed export gives the "corrupted" message instead of letting the XmlException
            // through.
            UserFriendlyException corrupted = Assert.Throws<UserFriendlyException>(() => Start("exact", WriteExport("<Export><Unclosed></Export>")).ShowWizard());
            Assert.Equal("The financial information passed into the Syvetix Center was corrupted.", corrupted.Message);
        }

        [Fact]
        public void GetFinalXML()
        {
            string path = WriteExport("<Export />");
            using (MemoryStream s = (MemoryStream)Start("exact", path).GetFinalXML())
            {
                // The final XML is the export's raw, uncompressed bytes, held in a MemoryStream.
                Assert.Equal(File.ReadAllBytes(path), s.ToArray());
            }
            // Opening with FileShare.None succeeds only if GetFinalXML left no handle open on the
            // export.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            { }
        }

        [Fact]
        public void GetUploadFiles()
        {
            string path = WriteExport("<Export><ReportingDate Value=\"2025-12-31\" /></Export>");
            ArrayList files, filenames;
            Start("exact", path).GetUploadFiles("2025", out files, out filenames, null);
            // File names come back without their folder.
            Assert.Equal(new[] { "export.xml" }, filenames.ToArray());
            Assert.Single(files);
            // Decompressing shows the upload is the gzip of the exact export bytes.
            using (GZipStream gz = new GZipStream(new MemoryStream((byte[])files[0]), CompressionMode.Decompress))
            using (MemoryStream plain = new MemoryStream())
            {
                gz.CopyTo(plain);
                Assert.Equal(File.ReadAllBytes(path), plain.ToArray());
            }

            // A missing export gives null outputs rather than an exception.
            Start("exact", Path.Combine(folder, "none.xml")).GetUploadFiles("2025", out files, out filenames, null);
            Assert.Null(files);
            Assert.Null(filenames);
        }

        [Fact]
        public void WizardFactory()
        {
            GenericIntegration gi = Start("exact", WriteExport("<Export><ReportingDate Value=\"2025-12-31\" /></Export>"));
            StandAloneFiler.StandAloneFiler filer = (StandAloneFiler.StandAloneFiler)gi.WizardFactory;
            Assert.Equal(new DateTime(2025, 12, 31), filer.ReportingDate);
            Assert.Equal("Acme Ltd", filer.CompanyName);
            Assert.Same(filer, gi.WizardFactory);
            Assert.Null(gi.GetNextPageOfPortion(2025, "W2", null));

            // A missing or unparsable ReportingDate falls back to DateTime.Now, so it is bracketed
            // by the time before the call and the time after it.
            foreach (string xml in new[] { "<Export />", "<Export><ReportingDate Value=\"not a date\" /></Export>" })
            {
                DateTime before = DateTime.Now;
                DateTime date = ((StandAloneFiler.StandAloneFiler)Start("exact", WriteExport(xml)).WizardFactory).ReportingDate;
                Assert.InRange(date, before, DateTime.Now);
            }

            Assert.Throws<Exception>(() => Start("exact", Path.Combine(folder, "none.xml")).GetNextPageOfPortion(2025, "W2", null));
        }
    }
}
