using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Selvadex.CDS.Common
{
    public static class UacHelper
    {
        private const string UacRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

        /// <summary>
        /// True when the process runs with administrator rights. Under UAC the administrators
        /// group of a non-elevated token is for deny only, so the role check fails until the
        /// process is elevated.
        /// </summary>
        public static bool IsProcessElevated
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        /// <summary>
        /// True when UAC is switched on, which exists from Windows Vista (NT 6.0) on.
        /// </summary>
        public static bool IsUacEnabled
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6 &&
                    Convert.ToInt32(Registry.GetValue(UacRegistryKey, "EnableLUA", 0)) != 0;
            }
        }

        /// <summary>
        /// Restarts this program with the arguments through the elevation prompt and ends this
        /// instance. When the prompt is refused, the program keeps running.
        /// </summary>
        public static void ElevateProcess(string arguments)
        {
            try
            {
                Process.Start(new ProcessStartInfo(Application.ExecutablePath, arguments) { UseShellExecute = true, Verb = "runas" });
            }
            catch (Win32Exception)
            {
                return;
            }
            Application.Exit();
        }
    }
}
