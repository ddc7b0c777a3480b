/*
 * Command-line entry point that maps a product name and a mode to a license id and an operation,
 * then runs it through LicenseHelper. Mode get only asks the helper for the current license and
 * opens no form. Download and upload either run without a form when the word hidden is given or
 * open the license form under the requested UI culture. The exit code is 0 for bad arguments, a
 * failed or unavailable operation or, in get mode, a license that is not activated, and 1
 * otherwise.
 */
using System;
using System.Windows.Forms;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing;
using System.Threading;
using Zentevik.GALNENIA.SpeechExec.Common.Resources;

namespace Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool
{
    static class Program
    {
        /// <summary>
        /// Set by the two parse helpers on an unknown value; Main resets it and checks it after
        /// each call because the helpers still return a fallback value.
        /// </summary>
        static bool m_bError = false;

        [STAThread]
        static int Main( string[] cmdLineargs )
        {
            // Two to four arguments are accepted: product name and mode, then optionally a
            // language, the word hidden, or both in that order.
            if( cmdLineargs.Length < 2 || cmdLineargs.Length > 4 )
            {
                MessageBox.Show( "Usage: SmartKeyLicenseTool.exe <product_name> <upload/download> [language] [hidden]", "Missing command-line arguments", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return 0;
            }

            m_bError = false;

            // determine app type
            string strAppName = cmdLineargs[ 0 ];
            DongleLicenseId appType = determineAppType( strAppName );
            if( m_bError )
            {
                return 0;
            }

            // determine app mode
            string strAppMode = cmdLineargs[ 1 ];
            enAppMode appMode = determineAppMode( strAppMode );
            if( m_bError )
            {
                return 0;
            }

            bool isHidden = false;
            string language = "en";

            // With three arguments the third is either hidden or a language; with four the third
            // is always the language and the fourth must be exactly hidden. Example: X download de
            // hidden gives language de and hidden true, while X download hidden keeps language en.
            if( cmdLineargs.Length == 3 )
            {
                if( cmdLineargs[ 2 ] == "hidden" )
                {
                    isHidden = true;
                }
                else
                {
                    language = cmdLineargs[ 2 ];
                }
            }

            if( cmdLineargs.Length == 4 )
            {
                language = cmdLineargs[ 2 ];

                if( cmdLineargs[ 3 ] == "hidden" )
                {
                    isHidden = true;
                }
            }

            // Must run before any use of LicenseHelper.I, which is null until then.
            LicenseHelper.initialize( appType, appMode, isHidden );

            // Get mode returns before the culture is set; a thrown exception counts the same as a
            // license that is not activated.
            if( LicenseHelper.I.ApplicationMode == enAppMode.Get )
            {
                try
                {
                    LicenseHelper.I.requestLicense();
                    if( LicenseHelper.I.DongleLicenseInfo.AcquiredLicenseState != DongleLicenseState.ACTIVATED )
                    {
                        return 0;
                    }
                }
                catch
                {
                    return 0;
                }

                return 1;
            }

            // Set before any form or message box is created, so localized resources follow the
            // requested language.
            Thread.CurrentThread.CurrentUICulture = CultureInfoManager.getCultureInfo( language );

            if( isHidden )
            {
                // No form is shown here, but dongle and no-dongle errors from the helper still
                // appear as message boxes.
                if( LicenseHelper.I.ApplicationMode == enAppMode.Download )
                {
                    if( !LicenseHelper.I.downloadLicense() )
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if( LicenseHelper.I.ApplicationMode == enAppMode.Upload )
                {
                    if( !LicenseHelper.I.uploadLicense() )
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault( false );

                // If the form reports that it did not initialize, the tool exits with 0 without
                // showing it.
                FrmLicenseHandle form = new FrmLicenseHandle();
                if( !form.Initialized )
                {
                    return 0;
                }
                
                Application.Run( form );
            }
            // Reached after the form closes, whatever happened inside it.
            return 1;
        }

        private static DongleLicenseId determineAppType( string strAppName )
        {
            // Substring matches are tried first, so a product name carrying extra text still
            // matches; the last three cases need an exact name.
            if( strAppName.Contains( "SpeechExec Pro Dictate" ) )
            {
                return DongleLicenseId.APP_PD608_FOR_GALNENIA_PROT7;
            }
            else if( strAppName.Contains( "SpeechExec Pro Transcribe" ) )
            {
                return DongleLicenseId.APP_PT608_FOR_GALNENIA_PROT7;
            }
            else if( strAppName.Contains( "SpeechExec Transcribe" ) )
            {
                return DongleLicenseId.APP_T608_FOR_GALNENIA_PROT7;
            }
            else if( strAppName.Contains( "SpeechExec Enterprise" ) )
            {
                return DongleLicenseId.APP_EPP_FOR_PROT7;
            }
            else if( strAppName == "Pro Dictate 5.0" )
            {
                return DongleLicenseId.APP_PD5_FOR_GALNENIA_PROT7;
            }
            else if( strAppName == "Pro Transcribe 5.0" )
            {
                return DongleLicenseId.APP_PT5_FOR_GALNENIA_PROT7;
            }
            else if( strAppName == "Transcribe 5.0" )
            {
                return DongleLicenseId.APP_T5_FOR_GALNENIA_PROT7;
            }
            else
            {
                MessageBox.Show( "Usage: SmartKeyLicenseTool.exe <product_name> <upload/download> [language]", "Unknown parameter", MessageBoxButtons.OK, MessageBoxIcon.Error );
                m_bError = true;

                // Fallback value only; the caller discards it because m_bError is now set.
                return DongleLicenseId.APP_EPP_FOR_PROT7;
            }
        }

        private static enAppMode determineAppMode( string strAppMode )
        {
            // Matching is exact and case-sensitive.
            if( strAppMode == "download" )
            {
                return enAppMode.Download;
            }
            else if( strAppMode == "upload" )
            {
                return enAppMode.Upload;
            }
            else if( strAppMode == "get" )
            {
                return enAppMode.Get;
            }
            else
            {
                MessageBox.Show( "Usage: SmartKeyLicenseTool.exe <product_name> <upload/download> [language]", "Unknown parameter", MessageBoxButtons.OK, MessageBoxIcon.Error );
                m_bError = true;

                return enAppMode.Download;
            }
        }
    }
}
