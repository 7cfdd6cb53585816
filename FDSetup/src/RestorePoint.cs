/*
 * Asks Windows, through WMI, to take a system restore point marked as the start of an application
 * install, and reports the outcome as a bool instead of throwing. Any exception, such as a missing
 * SystemRestore class or refused access, is logged and yields false.
 */
using System;
using System.Management;
using FDSetup.Resources;

namespace FDSetup
{
    // A Windows system restore point taken before the update (WMI SystemRestore.CreateRestorePoint).
    public class RestorePoint
    {
        private const int APPLICATION_INSTALL = 0;
        private const int BEGIN_SYSTEM_CHANGE = 100;

        public bool CreateRestorePoint()
        {
            Global.log.TraceIn();

            bool isSucceeded = false;

            try
            {
                using (ManagementClass restore = new ManagementClass(@"\\.\root\default:SystemRestore"))
                using (ManagementBaseObject inParams = restore.GetMethodParameters("CreateRestorePoint"))
                {
                    // The application title from the resources becomes the restore point's
                    // description.
                    inParams["Description"] = Resource.Title_App;
                    inParams["RestorePointType"] = APPLICATION_INSTALL;
                    inParams["EventType"] = BEGIN_SYSTEM_CHANGE;

                    using (ManagementBaseObject outParams = restore.InvokeMethod("CreateRestorePoint", inParams, null))
                    {
                        // Only a ReturnValue of 0 counts as success; any other code is logged and
                        // gives false.
                        uint result = Convert.ToUInt32(outParams["ReturnValue"]);
                        Global.log.Information("CreateRestorePoint returned {0}", result);
                        isSucceeded = result == 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while creating a restore point. Error : " + ex.Message);
            }

            Global.log.TraceOut("isSucceeded = " + isSucceeded.ToString());

            return isSucceeded;
        }
    }
}
