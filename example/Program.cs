// Does the host's part: creates the plug-in, initialises it from the six command-line arguments
// and calls it as the Syvetix Center would.
using System;
using System.Collections;
using System.IO;
using Syvetix.GenericIntegration;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;

namespace HostExample
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                GenericIntegration gi = new GenericIntegration();
                // Init needs all six host arguments; with fewer it throws, and the catch below
                // turns that into exit code 1.
                gi.Init(args);
                gi.SetRegistration(new RegistrationInfo());
                Console.WriteLine("Package: {0}, update key {1}, forms {2}", gi.PackageDisplayName, gi.UpdateKey, String.Join(", ", gi.SupportedForms));
                // The zip code argument is read as a number, so "02134" prints as 2134.
                Console.WriteLine("Company: {0}, id {1}, zip code {2}", gi.DisplayName, gi.CompanyID, gi.ZipCode);
                Console.WriteLine(gi.ExtraInformation);

                // Throws UserFriendlyException if the export file is missing or is not well-formed
                // XML.
                gi.ShowWizard();
                // The wizard factory is a stand-alone filer, and the same instance comes back on
                // each access.
                StandAloneFiler filer = (StandAloneFiler)gi.WizardFactory;
                Console.WriteLine("Filer: reporting date {0:yyyy-MM-dd}, company {1}", filer.ReportingDate, filer.CompanyName);

                ArrayList files, filenames;
                // The year goes over as text: a reporting date of 2025-12-31 gives "2025".
                gi.GetUploadFiles(filer.ReportingDate.Year.ToString(), out files, out filenames, null);
                // When there is no export, files comes back null rather than empty, so it is
                // checked before Count.
                for (int i = 0; files != null && i < files.Count; i++)
                {
                    // Each entry holds the gzip-compressed export, matched by index to its bare
                    // file name.
                    Console.WriteLine("Upload: {0}, {1} bytes compressed", filenames[i], ((byte[])files[i]).Length);
                }
                using (Stream final = gi.GetFinalXML())
                {
                    Console.WriteLine("Final XML: {0} bytes", final.Length);
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Every failure, including too few arguments, ends with the message on stderr and
                // exit code 1.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
