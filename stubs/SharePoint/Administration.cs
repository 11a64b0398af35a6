// Stand-in for SharePoint's server object model, which needs a Windows SharePoint farm. The
// farm is one Central Administration web application whose Default-zone IIS folder is read
// from SP_ADMIN_IIS_PATH; with that unset this server is in no farm.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SharePoint.Administration
{
    public enum SPUrlZone
    {
        Default
    }

    public class SPIisSettings
    {
        public DirectoryInfo Path { get; internal set; }
    }

    public class SPAdministrationWebApplication
    {
        public Dictionary<SPUrlZone, SPIisSettings> IisSettings { get; internal set; }
    }

    public class SPWebApplicationCollection
    {
        internal Dictionary<string, object> Applications = new Dictionary<string, object>();

        public T GetValue<T>(string name) where T : class
        {
            object application;
            return Applications.TryGetValue(name, out application) ? application as T : null;
        }
    }

    public class SPWebService
    {
        public SPWebApplicationCollection WebApplications { get; private set; }

        public static SPWebService AdministrationService
        {
            get
            {
                string iisPath = Environment.GetEnvironmentVariable("SP_ADMIN_IIS_PATH");
                if (iisPath == null)
                {
                    return null;
                }

                SPAdministrationWebApplication adminApp = new SPAdministrationWebApplication();
                adminApp.IisSettings = new Dictionary<SPUrlZone, SPIisSettings>();
                adminApp.IisSettings[SPUrlZone.Default] = new SPIisSettings { Path = new DirectoryInfo(iisPath) };

                SPWebService service = new SPWebService();
                service.WebApplications = new SPWebApplicationCollection();
                service.WebApplications.Applications[""] = adminApp;
                return service;
            }
        }
    }
}
