using System;
using System.Text;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing;
using System.Windows.Forms;
using Zentevik.GALNENIA.SpeechExec.Common.Utility;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing.Exceptions;
using SpExec.Core.UI;
using SpExec.Core.UI.Resources;
using System.IO;

namespace Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool
{
    // -----------------------------------------------------------------------
    public class LicenseHelper
    {
        // ---------------------------------------------------------------
        private DongleLicenseId m_appType = DongleLicenseId.APP_EPP_FOR_PROT7;
        /// <summary>
        /// Both field defaults are overwritten by the private constructor, which is the only way an
        /// instance is made, so they never show through.
        /// </summary>
        private enAppMode m_appMode = enAppMode.Download;
        private const string USAGE_DATA_FILENAME = "usage_data";

        // ---------------------------------------------------------------
        private static LicenseHelper m_instance;
        /// <summary>
        /// Owns the enterprise licensing that the manager and license information below come from;
        /// requestLicense also goes through it.
        /// </summary>
        private SpeechExecDictation m_dict;
        private DongleLicenseManager m_dongleLicMan;
        /// <summary>
        /// Snapshot of the license state, replaced by requestLicense after each successful
        /// transfer, so callers should read it through DongleLicenseInfo instead of keeping their
        /// own copy.
        /// </summary>
        private DongleLicenseInformation m_dongleLicInfo;
        private bool _isHidden;

        // ---------------------------------------------------------------
        public delegate void SetLicenseInfoDlgt( DongleLicenseState licenseState, string strSerialNumber, float fRemainingTime );
        /// <summary>
        /// Raised only by requestLicense, and only when at least one handler is attached.
        /// </summary>
        public event SetLicenseInfoDlgt SetLicenseInfoEvent;

        // ---------------------------------------------------------------
        private LicenseHelper( DongleLicenseId appType, enAppMode appMode, bool isHidden )
        {
            m_appType = appType;
            m_appMode = appMode;
            _isHidden = isHidden;

            m_dict = new SpeechExecDictation();
            // Initialization runs once here with the license id cast to int; setting
            // ApplicationType later does not repeat it, it only changes the id passed to later
            // dongle calls.
            m_dict.EnterpriseLicensing.Initialize( null, 0, (int) m_appType );
            m_dongleLicMan = m_dict.EnterpriseLicensing.DongleLicenseManager;
            m_dongleLicInfo = m_dongleLicMan.LicenseInformation;
        }
        
        // ---------------------------------------------------------------
        public static void initialize( DongleLicenseId appType, enAppMode appMode, bool isHidden )
        {
            // Only the first call creates the instance; later calls keep the first arguments and
            // ignore their own.
            if( m_instance == null)
            {
                m_instance = new LicenseHelper( appType, appMode, isHidden );
            }
        }

        // ---------------------------------------------------------------
        public static LicenseHelper I 
        {
            // Null until initialize has run, so every caller must initialize first.
            get
            {
                return m_instance;
            }
        }

        // ---------------------------------------------------------------
        public DongleLicenseInformation DongleLicenseInfo 
        {
            get
            {
                return m_dongleLicInfo;
            }
        }

        // ---------------------------------------------------------------
        public DongleLicenseManager DongleLicenseManager
        {
            get
            {
                return m_dongleLicMan;
            }
        }

        // ---------------------------------------------------------------
        public DongleLicenseId ApplicationType 
        {
            get
            {
                return m_appType;
            }
            set
            {
                m_appType = value;
            }
        }

        // ---------------------------------------------------------------
        public enAppMode ApplicationMode
        {
            get
            {
                return m_appMode;
            }
            set
            {
                m_appMode = value;
            }
        }

        // ---------------------------------------------------------------
        private string USAGE_DATA_PATH
        {
            get
            {
                // addMissingBackslash puts a separator between the folder and the file name, so
                // the file lands inside the per-user preference folder.
                return DirectoryHelper.addMissingBackslash( DirectoryHelper.LOCAL_USER_PREF_FOLDER ) +
                        USAGE_DATA_FILENAME;
            }
        }

        // ---------------------------------------------------------------
        private void WriteUsageData( DongleLicenseId licenseType, string sComputerName )
        {
            // Any failure, such as an unwritable folder, is swallowed so that logging never stops
            // a download.
            try
            {
                // Each record is a 23-character timestamp, three spaces, the license id name,
                // three spaces and the machine name exactly as the caller passes it.
                string strLogData = DateTime.Now.ToString( @"yyyy-MM-dd HH:mm:ss.fff" ) + "   " + licenseType.ToString() + "   " + sComputerName;

                // Opened in append mode, so each call adds one line and earlier records stay.
                StreamWriter usageDataWriter = new StreamWriter( USAGE_DATA_PATH, true, Encoding.UTF8 );
                // The record is stored as one Base64 line of its UTF-8 bytes, so the spaces and
                // any non-ASCII machine name stay on a single line.
                usageDataWriter.WriteLine( Convert.ToBase64String( Encoding.UTF8.GetBytes( strLogData ) ) );
                usageDataWriter.Close();
            }
            catch 
            { 
            }
        }

        // ---------------------------------------------------------------
        public void requestLicense()
        {
            try
            {
                m_dict.EnterpriseLicensing.RequestLicense();
                // Re-read after RequestLicense so that both the event and DongleLicenseInfo report
                // the updated state.
                m_dongleLicInfo = m_dongleLicMan.LicenseInformation;

                if( SetLicenseInfoEvent != null )
                {
                    SetLicenseInfoEvent( m_dongleLicInfo.AcquiredLicenseState, m_dongleLicInfo.SerialNumber, m_dongleLicInfo.RemainingTime );
                }
            }
            catch
            {
                throw;
            }
        }

        // ---------------------------------------------------------------
        public bool downloadLicense()
        {
            // Passes true, so the no-dongle message box is always shown when nothing suitable is
            // connected.
            return innerDownloadLicense( true );
        }

        // ---------------------------------------------------------------
        public bool innerDownloadLicense( bool bShowError )
        {
            // Decides below whether the fallback check with the flag false may be tried at all.
            bool bIs60LicenseType = m_dongleLicMan.IsSE60License( m_appType );
            bool isSuccess = false;

            // The check with the flag true is tried first; when it matches, the download also uses
            // true.
            if( m_dongleLicMan.IsConnectedDongleAvailableForDownload( m_appType, true ) )
            {
                try
                {
                    // The usage record is written before the transfer, so a download that then
                    // throws still leaves a record.
                    WriteUsageData( m_appType, System.Environment.MachineName.ToUpper() );

                    m_dongleLicMan.DownloadLicense( m_appType, true );
                    requestLicense();
                    isSuccess = true;
                }
                catch( DongleBaseException ex )
                {
                    // Only dongle exceptions become a message box and false; any other exception
                    // type propagates to the caller.
                    MessageBox.Show( ex.LocalizedMessage, Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    isSuccess = false;
                }
            }
            else if( !bIs60LicenseType && m_dongleLicMan.IsConnectedDongleAvailableForDownload( m_appType, false ) )
            {
                // Reached only when the first check failed and IsSE60License is false for this id;
                // the download then runs with the flag false.
                try
                {
                    WriteUsageData( m_appType, System.Environment.MachineName.ToUpper() );

                    m_dongleLicMan.DownloadLicense( m_appType, false );
                    requestLicense();
                    isSuccess = true;
                }
                catch( DongleBaseException ex )
                {
                    MessageBox.Show( ex.LocalizedMessage, Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    isSuccess = false;
                }
            }
            else
            {
                // With bShowError false this path returns false silently.
                if( bShowError )
                {
                    // IsSE60License is asked again only to pick the message, which is then
                    // formatted with the application name from the manager.
                    string strMessage = m_dongleLicMan.IsSE60License( m_appType ) ?
                        Properties.Resources.MESSAGE_ERROR_NO_FULL_LICENSE_DONGLE_CONNECTED :
                        Properties.Resources.MESSAGE_ERROR_NO_FULL_OR_30DAY_LICENSE_DONGLE_CONNECTED;

                    string strAppName = m_dongleLicMan.ConvertLicenseIdToProperAppName( m_appType );

                    MessageBox.Show( String.Format( strMessage, strAppName ), Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error );
                }

                // Returns directly; isSuccess is only set by the two transfer branches.
                return false;
            }

            return isSuccess;
        }

        // ---------------------------------------------------------------
        public bool uploadLicense()
        {
            // Upload has a single availability check with no fallback and, unlike download, no
            // flag that suppresses the message below.
            if( m_dongleLicMan.IsConnectedDongleAvailableForUpload( m_appType ) )
            {
                try
                {
                    m_dongleLicMan.UploadLicense( m_appType );

                    // SR-992: remove "SOFTWARE\Zentevik Speech\GALNENIA.SpeechExec.D" if empty
                    RemoveEmptyRegistryAfterUpload();

                    // Runs after the registry cleanup, whose own errors are swallowed, so they
                    // cannot turn a finished upload into false.
                    requestLicense();
                    return true;
                }
                catch( DongleBaseException ex )
                {
                    MessageBox.Show( ex.LocalizedMessage, Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
            else
            {
                string strMessage = m_dongleLicMan.IsSE60License( m_appType ) ?
                    Properties.Resources.MESSAGE_ERROR_NO_RECOVERY_LICENSE_DONGLE_CONNECTED :
                    Properties.Resources.MESSAGE_ERROR_NO_30DAY_LICENSE_DONGLE_CONNECTED;

                string strAppName = m_dongleLicMan.ConvertLicenseIdToProperAppName( m_appType );

                MessageBox.Show( String.Format( strMessage, strAppName ), Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }

            // Reached after a dongle exception and when no dongle is available for upload.
            return false;
        }

        // ---------------------------------------------------------------
        private void RemoveEmptyRegistryAfterUpload()
        {
            try
            {
                Microsoft.Win32.RegistryKey hKLM = Microsoft.Win32.Registry.LocalMachine;
                if( hKLM != null )
                {
                    // Opened writable because DeleteSubKey acts on this parent key; the child key
                    // is only opened for reading.
                    Microsoft.Win32.RegistryKey hZentevikSpeechKey = hKLM.OpenSubKey( @"SOFTWARE\Zentevik Speech", true );
                    if( hZentevikSpeechKey != null )
                    {
                        Microsoft.Win32.RegistryKey hExecKey = hZentevikSpeechKey.OpenSubKey( "GALNENIA.SpeechExec.D" );
                        // Deleted only when it has neither values nor subkeys, so anything still
                        // stored there stays in place.
                        if( hExecKey != null && hExecKey.ValueCount == 0 && hExecKey.SubKeyCount == 0 )
                        {
                            // The child handle is closed before its key is deleted.
                            hExecKey.Close();
                            hZentevikSpeechKey.DeleteSubKey( "GALNENIA.SpeechExec.D" );
                        }
                        else if( hExecKey != null )
                        {
                            hExecKey.Close();
                        }
                        // The parent key is closed on every path that opened it; any exception,
                        // for example from lacking write access to the machine hive, leaves the
                        // keys as they are.
                        hZentevikSpeechKey.Close();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
