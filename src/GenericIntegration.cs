/*
 * Adapts an exported XML file to the filing-wizard interface for a fixed set of package ids. Init
 * must run first: it checks the six arguments and stores the package id, company id, company name,
 * zip code and XML path, and the other members read those fields. The package id drives the
 * lookups for update key, supported forms and display name. The XML path feeds the wizard run, the
 * upload, the final XML stream and the standalone filer that WizardFactory builds on first use.
 * Registration info set through SetRegistration is handed on to the filer calls.
 */
using System;
using System.Collections;
using System.Linq;
using Syvetix.StandAloneFiler;
using Syvetix.GSUtils;
using Syvetix.SyvetixCenter;
using Syvetix.Registration;
using System.IO;
using System.Windows.Forms;



namespace Syvetix.GenericIntegration
{
    public class GenericIntegration:IFilingWizard6
    {

        #region member variables

        /// <summary>
        /// These string fields stay null until Init assigns them, so members that lowercase the id
        /// or parse the zip code throw if read before Init.
        /// </summary>
        private string companyname;
        private string companyid;
        private string xmlpath;
        private string zipcode;
        private string id;
        /// <summary>
        /// Stays null unless SetRegistration runs, and is passed as is both to the rebuild in
        /// ShowWizard and to InitFromEFile.
        /// </summary>
        private RegistrationInfo ri;
        /// <summary>
        /// Built on the first read of WizardFactory and reused after that; nothing here clears it,
        /// so a later Init with a new path does not rebuild it.
        /// </summary>
        private StandAloneFiler.StandAloneFiler standAloneFiler;
        public GenericIntegration()
        { }
        #endregion


        #region IFilingWizard Members


        /// <summary>
        /// Expects exactly six arguments. args[0] is the package id and must pass SupportsPackage,
        /// args[1] is never read, and args[2] to args[5] are company id, company name, zip code and
        /// XML path. A wrong count throws a plain Exception and an unsupported id throws a
        /// UserFriendlyException, both before any field changes. A null array throws on the Length
        /// check.
        /// </summary>
        public void Init(string[] args)
        {
            if (args.Length != 6)
            {
                throw new Exception("Core was not initialized with appropriate paramaters");
            }
            if (!SupportsPackage(args[0]))
            {
                throw new UserFriendlyException("The Syvetix Center attempted to initialize an invalid core engine.");
            }
            id = args[0];
            companyid = args[2];
            companyname = args[3];
            zipcode = args[4];
            xmlpath = args[5];
        }

        public string DisplayName
        {
            get { return companyname; }
        }

        /// <summary>
        /// Throws InvalidCastException when given an object that is not a RegistrationInfo.
        /// </summary>
        public void SetRegistration(object ri)
        {
            this.ri = (Registration.RegistrationInfo)ri;
        }

        /// <summary>
        /// The id is lowercased before matching, so any casing of a supported id finds its case.
        /// Each of the fourteen ids SupportsPackage accepts has a case here, so null comes back
        /// only for an id that bypassed Init's check. Before Init, ID is null and ToLower throws.
        /// </summary>
        public string UpdateKey
        {
            get
            {
                switch (ID.ToLower())
                {
                    case "exact":
                        return "ExactCenter";
                    case "gpold":
                        return "GPOldCenter";
                    case "const":
                        return "Construction";
                    case "loki":
                        return "LOKI";
                    case "gssa":
                        return "GSSA";
                    case "beta":
                        return "BETA";
                    case "hraspx":
                        return "HRASPX";
                    case "cmic":
                        return "CMIC";
                    case "avionte":
                        return "AVIONTE";
                    case "lttax":
                        return "LTTax";
                    case "compeat":
                        return "Compeat";
                    case "adapt":
                        return "ADAPT";
                    case "maxwell":
                        return "Maxwell Systems";
                    case "serenic":
                        return "SERENIC";
                    default:
                        return null;
                }
            }
        }


        public string ID
        {
            get {
                return id; 
            }
        }

        /// <summary>
        /// Lowercases the argument before each comparison, so matching ignores case. The accepted
        /// set is the same fourteen ids that UpdateKey and PackageDisplayName handle. The parameter
        /// hides the ID property, so only the argument is tested, and a null argument throws.
        /// </summary>
        public bool SupportsPackage(string ID)
        {
            if (ID.ToLower() == "exact" || ID.ToLower()=="gpold" || ID.ToLower()=="const" || ID.ToLower()=="loki" || ID.ToLower()=="gssa" || ID.ToLower()=="beta" || ID.ToLower()=="hraspx" || ID.ToLower()=="cmic"
                || ID.ToLower()=="avionte" || ID.ToLower()=="lttax" || ID.ToLower()=="compeat" || ID.ToLower() == "adapt" || ID.ToLower()=="maxwell" || ID.ToLower()=="serenic")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores year, portion and page. It only checks that the XML file exists, throwing a
        /// plain Exception whose message tells whether the path is null or missing, and otherwise
        /// returns null.
        /// </summary>
        public object GetNextPageOfPortion(int year, string portion, string currentpage)
        {
            if (xmlpath == null || !File.Exists(xmlpath))
            {
                throw new Exception(String.Format("Before you can create forms, you must first export the required data. {0}", (xmlpath == null ? "The path to the xml is null." : "The path to the xml does not exist. Path: " + xmlpath)));
            }
            return null;
        }

        /// <summary>
        /// Requires the exported file to exist, then passes the path and registration to the static
        /// rebuild while a wait cursor shows. The finally block restores the default cursor whether
        /// the rebuild succeeds or throws.
        /// </summary>
        public void ShowWizard()
        {
            if (xmlpath == null || !File.Exists(xmlpath))
            {
                throw new UserFriendlyException("Before you can file your data, you must first export that data.");
            }
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                StandAloneFiler.StandAloneFiler.ReBuildFromXML(xmlpath, ri);
            }
            catch (Exception ex)
            {
                // Every failure is logged and rethrown as a UserFriendlyException. The text ",
                // position" anywhere in the exception's string form, which includes inner
                // exceptions and the stack trace, selects the corrupted-data message; otherwise
                // the general e-file message is used.
                if (ex.ToString().IndexOf(", position") != -1)
                {
                    Logger.WriteToLog(ex, "Poor XML File Passed from Package");
                    throw new UserFriendlyException("The financial information passed into the Syvetix Center was corrupted.");
                }
                else
                {
                    Logger.WriteToLog(ex, "overall efile error");
                    throw new UserFriendlyException("A critical error occurred while attempting to E-File your tax information. Please re-export your data and try again.");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public Stream GetFinalXML()
        {
            // Reads the whole file into a byte array and returns it as a MemoryStream at position
            // zero, so the caller gets an in-memory copy. A null path or a missing file throws
            // from the FileStream constructor.
            FileStream fs = new FileStream(xmlpath, FileMode.Open, FileAccess.Read);
            Byte[] b = new Byte[fs.Length];
            fs.Read(b, 0, b.Length);
            fs.Close();
            return new MemoryStream(b);
        }

        public object GetWizardState()
        {
            return null;
        }
        #endregion


        #region IFilingWizard6 Members

        public string CompanyName
        {
            get { return companyname; }
        }

        public string CompanyID
        {
            get { return companyid; }
        }

        public int ZipCode
        {
            // Parses the stored text on each read. Null, empty or non-numeric text throws, and
            // leading zeros are lost, so 01234 reads as 1234.
            get { return int.Parse(zipcode); }
        }

        /// <summary>
        /// Most ids get W2, 1099, T4 and T4A. One id drops 1099, and one puts RL1 in front of the
        /// other three. The one supported id with no case here reaches the default, which logs the
        /// id and returns the four-form list. A new array is built on each read.
        /// </summary>
        public string[] SupportedForms
        {
            get {
                switch (id.ToLower())
                {
                    case "exact":
                        return new string[] { "W2", "T4", "T4A" };
                    case "const":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "loki":
                        return new string[] { "RL1", "W2", "T4", "T4A" };
                    case "gssa":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "beta":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "hraspx":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "cmic":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "avionte":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "lttax":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "compeat":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "adapt":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "maxwell":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    case "serenic":
                        return new string[] { "W2", "1099", "T4", "T4A" };
                    default:
                        Syvetix.GSUtils.Logger.WriteToLog("An unexpected package id was encountered while figuring out what forms to use.  User will be authorized for W2s and 1099s.  Id was " + id);
                        return new string[] { "W2", "1099", "T4", "T4A" };
                }
            }
        }

        /// <summary>
        /// Unlike SupportedForms, an unknown id here is logged and thrown as a
        /// UserFriendlyException instead of getting a fallback.
        /// </summary>
        public string PackageDisplayName
        {
            get
            {
                switch (id.ToLower())
                {
                    case "exact":
                        return "Exact Software";
                    case "gpold":
                        return "Syvetix Control Panel";
                    case "const":
                        return "Construction Partner Accounting";
                    case "gssa":
                        return "Syvetix Standalone Center";
                    case "beta":
                        return "Syvetix Beta Testing Center";
                    case "hraspx":
                        return "HRaspx";
                    case "loki":
                        return "Dynamics AX Filing Center";
                    case "cmic":
                        return "CMiC Filing Center";
                    case "avionte":
                        return "Avionte Filing Center";
                    case "lttax":
                        return "LTTax Filing Center";
                    case "compeat":
                        return "Compeat Filing Center";
                    case "adapt":
                        return "Adapt Financials Center";
                    case "maxwell":
                        return "Maxwell Systems Filing Center";
                    case "serenic":
                        return "Serenic Payroll Center";
                    default:
                        Logger.WriteToLog("An unexpected package id was encountered: " + id);
                        throw new UserFriendlyException("Unable to locate Package Name.  Invalid Package ID encountered.");
                }
            }
        }

        /// <summary>
        /// Does nothing; the file name and password are ignored.
        /// </summary>
        public void RunNewSQL(string fname, string sapassword) { }

        public string ExtraInformation
        {
            get
            {
                return String.Format("companyid:{0}\r\nxmlpath:{1}", companyid, xmlpath);
            }
        }

        public DateTime GetFirstHireAfter(DateTime cutoff)
        {
            // Ignores the cutoff and returns DateTime.MinValue on every call.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Decides only by the numeric package id, checked against twenty-six fixed values; vendor,
        /// package name and version are ignored.
        /// </summary>
        public bool RegistrationIsForPackage(int packageid, string vendor, string packagename, string packageversion)
        {
            if (packageid == 53 || packageid == 4 || packageid == 5 || packageid == 7 || packageid==9 || packageid==10 || packageid==11 || packageid==26 || packageid==30
                || packageid==31 || packageid==55 || packageid==1 || packageid==40 || packageid==211 || packageid==216 || packageid==63 || packageid==64 || packageid==65
                || packageid==217 || packageid==300 || packageid == 72 || packageid == 73 || packageid == 400 || packageid == 405 || packageid == 404 || packageid == 21)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both out lists start null and are filled only when the path is set and the file exists.
        /// files then holds one entry, the result of Crypto.CompressFileToBytes, and filenames
        /// holds the bare file name at the same index. The year and the progress bar are unused.
        /// </summary>
        public void GetUploadFiles(string year, out ArrayList files, out ArrayList filenames, ProgressBar pb)
        {
            files=null;
            filenames = null;
            try
            {
                if (xmlpath != null && File.Exists(xmlpath))
                {
                    files = new ArrayList();
                    files.Add(Crypto.CompressFileToBytes(xmlpath));
                    filenames = new ArrayList();
                    filenames.Add(Path.GetFileName(xmlpath));
                }
            }
            catch (Exception ex)
            {
                // A throw from the compression call happens before filenames is created, so in
                // that case both outs end null.
                Logger.WriteToLog("Could not upload the XML file from generic integration.", ex);
                files = null;
            }
        }

        public void GetDatabaseInformationForUpdates(out string server, out string database)
        {
            // Reports no update database by returning null for both outs.
            server = null;
            database = null;
        }

        public bool IsAbleToCombineCompanies
        {
            get { return false; }
        }

        public void InitOldReturnWithNewInfo(string submissionType, string jurisdiction, string type, DateTime reportingBeginDate, DateTime reportingEndDate)
        {
        }

        public void ResetWizard()
        {
        }

        /// <summary>
        /// Creates the filer and initializes it with a reporting date taken from the first
        /// ReportingDate element's Value attribute, or the current time if none is found. Reader
        /// errors, such as a missing file or malformed XML, are logged, and InitFromEFile is still
        /// called with the same path and the current time.
        /// </summary>
        private void InitStandAloneFiler()
        {
            standAloneFiler = new StandAloneFiler.StandAloneFiler();
            DateTime dt = DateTime.Now;

            try
            {
                int cnt = 0;
                using (System.Xml.XmlTextReader re = new System.Xml.XmlTextReader(xmlpath))
                {
                    // With no resolver, the reader does not fetch external resources such as a DTD
                    // the file refers to.
                    re.XmlResolver = null;
                    while (re.Read())
                    {
                        // The counter counts nodes read, not text lines. Nodes 1 to 501 are
                        // checked with cnt from 0 to 500, and the 502nd read stops the scan.
                        if (cnt > 500)
                        {
                            break;  //got 500 lines into the file and couldn't find it.
                        }
                        // Name is the qualified name, so an element written with a namespace
                        // prefix does not match.
                        if (re.Name == "ReportingDate")
                        {
                            string ss = re.GetAttribute("Value");
                            // If the Value attribute is missing or unparsable, dt keeps the
                            // current time.
                            dt = DateTime.TryParse(ss, out DateTime parsed) ? parsed : dt;
                            break;
                        }
                        cnt++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("The Generic Integration failed attempting to find the ReportingDate in the xml file.", ex);
            }

            standAloneFiler.InitFromEFile(xmlpath, null, dt, companyname, ri);
        }

        public object WizardFactory
        {
            // The first read builds the filer, and later reads return the same filer's factory, so
            // the path and reporting date are fixed by that first read.
            get {

                if (standAloneFiler == null)
                {
                    InitStandAloneFiler();
                }
                return standAloneFiler.StandAloneFilerFactory;
            }
        }

        public bool SupportsPayrollViewer
        {
            get { return false; }
        }

        public object PayrollViewer
        {
            get { return null; }
        }

        #endregion
    }
}
