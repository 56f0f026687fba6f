// Stand-in for XNA's Microsoft.Xna.Framework.Storage.StorageDevice: the memory unit or hard drive
// a player picked in the Guide. Here there is one device, always connected: a save root folder on
// disk. That is a "MadVolley" folder in the user's local application data, or the folder named by
// the MADVOLLEY_SAVE_ROOT environment variable when it is set (tests use it).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        /// <summary>
        /// Environment variable that moves the save root elsewhere.
        /// </summary>
        public const string SAVE_ROOT_VARIABLE = "MADVOLLEY_SAVE_ROOT";

        internal StorageDevice()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Folder holding every container, read again on each OpenContainer.
        /// </summary>
        internal static string GetSaveRoot()
        {
            string strRoot = Environment.GetEnvironmentVariable(SAVE_ROOT_VARIABLE);
            if (string.IsNullOrEmpty(strRoot))
            {
                strRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MadVolley");
            }
            return strRoot;
        }

        /// <summary>
        /// Opens the container of that title: the folder save root/titleName, created if missing.
        /// </summary>
        public StorageContainer OpenContainer(string a_strTitleName)
        {
            if (string.IsNullOrEmpty(a_strTitleName))
            {
                throw new ArgumentNullException("a_strTitleName");
            }
            if (a_strTitleName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1 || a_strTitleName == "." || a_strTitleName == "..")
            {
                throw new ArgumentException("The title name must be a plain folder name.", "a_strTitleName");
            }

            string strPath = Path.Combine(GetSaveRoot(), a_strTitleName);
            Directory.CreateDirectory(strPath);
            return new StorageContainer(strPath);
        }
    }
}
