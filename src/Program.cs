/*
 * Finds the folder of the SharePoint central administration web application and removes assemblies
 * from its _app_bin subfolder. The folder comes from the default-zone IIS settings of that
 * application. The file to remove is either the one named by the first argument or, with no
 * argument, a fixed set of five. Each removal goes through NativeMethods.DeleteFile, which falls
 * back to scheduling deletion at the next reboot.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace spuninst
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // If SharePoint cannot be reached here, the outer catch prints the message and
                // sets exit code 1.
                SPWebService adminService = SPWebService.AdministrationService;

                SPAdministrationWebApplication adminApp =
                    adminService.WebApplications.GetValue<SPAdministrationWebApplication>("");

                SPIisSettings iisSettings = adminApp.IisSettings[SPUrlZone.Default];
                // Example: a default-zone path of D:\Web gives D:\Web\_app_bin\, and the trailing
                // backslash lets a file name be appended directly.
                string webPath = iisSettings.Path.ToString() + "\\_app_bin\\";

                // With an argument, only that one name (or relative path) under _app_bin is
                // removed; otherwise the five assemblies below are removed.
                if (args.Length > 0)
                {
                    webPath += args[0];

                    try
                    {
                        Console.WriteLine("Deleting: " + webPath);
                        // A false result means the direct delete threw and no reboot-time removal
                        // was scheduled, so the code printed is the last Win32 error recorded by a
                        // P/Invoke call.
                        if (!NativeMethods.DeleteFile(webPath))
                        {
                            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Console.WriteLine("Error Code: " + err.ToString());
                        }
                    }
                    catch (Exception) { }
                }
                else
                {
                    // Each file is tried in turn, and a failure on one is printed without stopping
                    // the next, because DeleteFile catches its own exceptions.
                    try
                    {
                        Console.WriteLine("Deleting: " + (webPath + "BDSPConnector2007.dll"));
                        if (!NativeMethods.DeleteFile(webPath + "BDSPConnector2007.dll"))
                        {
                            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Console.WriteLine("Error Code: " + err.ToString());
                        }

                        Console.WriteLine("Deleting: " + (webPath + "BDSPSettings.dll"));
                        if (!NativeMethods.DeleteFile(webPath + "BDSPSettings.dll"))
                        {
                            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Console.WriteLine("Error Code: " + err.ToString());
                        }

                        Console.WriteLine("Deleting: " + (webPath + "LibUtilsSharePoint.dll"));
                        if (!NativeMethods.DeleteFile(webPath + "LibUtilsSharePoint.dll"))
                        {
                            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Console.WriteLine("Error Code: " + err.ToString());
                        }

                        Console.WriteLine("Deleting: " + (webPath + "LibStatsSharePoint.dll"));
                        if (!NativeMethods.DeleteFile(webPath + "LibStatsSharePoint.dll"))
                        {
                            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Console.WriteLine("Error Code: " + err.ToString());
                        }

                        Console.WriteLine("Deleting: " + (webPath + "bdlmarsh_proxy.dll"));
                        if (!NativeMethods.DeleteFile(webPath + "bdlmarsh_proxy.dll"))
                        {
                            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Console.WriteLine("Error Code: " + err.ToString());
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                // Failures on single files leave the exit code at 0.
                Environment.ExitCode = 1;
            }
        }
    }
}
