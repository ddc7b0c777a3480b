// Stand-in for the shared utility library's DirectoryHelper: only the members the tool calls.
using System;
using System.IO;

namespace Zentevik.GALNENIA.SpeechExec.Common.Utility
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// The tool's per-user preference folder; created when missing.
        /// </summary>
        public static string LOCAL_USER_PREF_FOLDER
        {
            get
            {
                string strFolder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "SmartKeyLicenseTool" );
                Directory.CreateDirectory( strFolder );
                return strFolder;
            }
        }

        /// <summary>
        /// Appends the platform's directory separator when the path does not end with it.
        /// </summary>
        public static string addMissingBackslash( string strPath )
        {
            return strPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) ? strPath : strPath + Path.DirectorySeparatorChar;
        }
    }
}
