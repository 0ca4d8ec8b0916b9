// Stand-in for the host's stand-alone filing engine (not rebuilt): it loads the export and keeps
// what it is built with, so that the plug-in's code can run.
using System;
using System.Xml;
using Syvetix.Registration;

namespace Syvetix.StandAloneFiler
{
    public class StandAloneFiler
    {
        private string xmlpath;
        private object efile;
        private DateTime reportingdate;
        private string companyname;
        private RegistrationInfo ri;

        /// <summary>
        /// Loads the export; a malformed one throws XmlException ("Line n, position m").
        /// </summary>
        public static void ReBuildFromXML(string xmlpath, RegistrationInfo ri)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlpath);
        }

        public void InitFromEFile(string xmlpath, object efile, DateTime reportingDate, string companyName, RegistrationInfo ri)
        {
            this.xmlpath = xmlpath;
            this.efile = efile;
            this.reportingdate = reportingDate;
            this.companyname = companyName;
            this.ri = ri;
        }

        public DateTime ReportingDate
        {
            get { return reportingdate; }
        }

        public string CompanyName
        {
            get { return companyname; }
        }

        public StandAloneFiler StandAloneFilerFactory
        {
            get { return this; }
        }
    }
}
