// Stand-in for the Syvetix Center's plug-in interfaces (the host program, not here): only the
// members that GenericIntegration implements.
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Syvetix.SyvetixCenter
{
    public interface IFilingWizard
    {
        void Init(string[] args);
        string DisplayName { get; }
        void SetRegistration(object ri);
        string UpdateKey { get; }
        string ID { get; }
        bool SupportsPackage(string ID);
        object GetNextPageOfPortion(int year, string portion, string currentpage);
        void ShowWizard();
        Stream GetFinalXML();
        object GetWizardState();
    }

    public interface IFilingWizard6 : IFilingWizard
    {
        string CompanyName { get; }
        string CompanyID { get; }
        int ZipCode { get; }
        string[] SupportedForms { get; }
        string PackageDisplayName { get; }
        void RunNewSQL(string fname, string sapassword);
        string ExtraInformation { get; }
        DateTime GetFirstHireAfter(DateTime cutoff);
        bool RegistrationIsForPackage(int packageid, string vendor, string packagename, string packageversion);
        void GetUploadFiles(string year, out ArrayList files, out ArrayList filenames, ProgressBar pb);
        void GetDatabaseInformationForUpdates(out string server, out string database);
        bool IsAbleToCombineCompanies { get; }
        void InitOldReturnWithNewInfo(string submissionType, string jurisdiction, string type, DateTime reportingBeginDate, DateTime reportingEndDate);
        void ResetWizard();
        object WizardFactory { get; }
        bool SupportsPayrollViewer { get; }
        object PayrollViewer { get; }
    }
}
