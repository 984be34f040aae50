/*
 * Gives the signed-in user's profile folder path, read from the environment again on every access.
 */
using System;

namespace Selvadex.CDS.Common
{
    public static class OSHelper
    {
        /// <summary>
        /// Profilová složka přihlášeného uživatele.
        /// </summary>
        public static string UserProfileFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); }
        }
    }
}
