/*
 * Runs the smart-key license tool end to end through ToolRun and checks its results. Each test
 * sets the key and PC license state with DongleLicenseManager.Simulate, can script message-box
 * answers through Answer and window clicks through OnWindow, then calls Run with a product name, a
 * command and optional language and "hidden" arguments. Assertions check the exit code and the
 * boxes collected in Boxes as "caption|text" strings. Window tests reach labels and buttons by
 * their control names through Text and Field, so renaming those controls breaks the tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Zentevik.GALNENIA.SpeechExec.Common.Utility;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing;
using Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool;

namespace SmartKeyLicenseTool.Tests
{
    public class CommandLineTests : ToolRun
    {
        [Fact]
        public void WrongArgumentsShowTheirUsageBoxAndExitZero()
        {
            Assert.Equal( 0, Run( "Transcribe 5.0" ) );
            Assert.Equal( 0, Run( "Transcribe 5.0", "download", "en", "hidden", "x" ) );
            Assert.Equal( 0, Run( "Dictate 5.0", "download" ) );
            Assert.Equal( 0, Run( "Transcribe 5.0", "Download" ) );
            // Splitting on '|' keeps only the caption. One argument and five arguments both count
            // as missing arguments, while an unknown product and the capitalised "Download" are
            // unknown parameters, so commands are matched case-sensitively.
            Assert.Equal( new[] { "Missing command-line arguments", "Missing command-line arguments", "Unknown parameter", "Unknown parameter" },
                          Boxes.Select( box => box.Split( '|' )[ 0 ] ) );
        }

        [Fact]
        public void ProductNamesMapInOrderAndThe50NamesMatchExactly()
        {
            // determineAppType is private and static on the type that declares the tool's entry
            // point, so it can only be reached by reflection.
            MethodInfo determine = typeof( LicenseHelper ).Assembly.EntryPoint.DeclaringType.GetMethod( "determineAppType", BindingFlags.NonPublic | BindingFlags.Static );
            // The call runs inside Answering because an unknown name raises a box, as the
            // trailing-space case below does.
            Func<string, object> map = name => Answering( () => determine.Invoke( null, new object[] { name } ) );
            Assert.Equal( DongleLicenseId.APP_PD608_FOR_GALNENIA_PROT7, map( "SpeechExec Pro Dictate 6" ) );
            Assert.Equal( DongleLicenseId.APP_PT608_FOR_GALNENIA_PROT7, map( "SpeechExec Pro Transcribe" ) );
            Assert.Equal( DongleLicenseId.APP_T608_FOR_GALNENIA_PROT7, map( "SpeechExec Transcribe" ) );
            Assert.Equal( DongleLicenseId.APP_EPP_FOR_PROT7, map( "SpeechExec Enterprise" ) );
            Assert.Equal( DongleLicenseId.APP_PD5_FOR_GALNENIA_PROT7, map( "Pro Dictate 5.0" ) );
            Assert.Equal( DongleLicenseId.APP_PT5_FOR_GALNENIA_PROT7, map( "Pro Transcribe 5.0" ) );
            Assert.Equal( T5, map( "Transcribe 5.0" ) );
            Assert.Empty( Boxes );
            // A trailing space is not trimmed: "Transcribe 5.0 " is rejected with exactly one
            // Unknown parameter box.
            map( "Transcribe 5.0 " );
            Assert.StartsWith( "Unknown parameter|", Boxes.Single() );
        }

        [Fact]
        public void LanguageIsSetBeforeTheFirstBoxAndOnlyAFourthArgumentHides()
        {
            string culture = null;
            // The culture is read while the first box is showing, which proves the language
            // argument is applied before any box appears.
            Answer = box => { culture = Thread.CurrentThread.CurrentUICulture.Name; return DialogResult.Cancel; };
            Assert.Equal( 0, Run( "Transcribe 5.0", "download", "de", "hidden" ) );
            Assert.Equal( "de", culture );
            // "hidden" as the fourth argument skips the window, so the error box has no Retry
            // prompt.
            Assert.Equal( "Error|No smart key with a full or 30-day license for Transcribe 5.0 is connected.", Boxes.Single() );

            // With four arguments a third "hidden" is the language (unknown, so English): the window path runs.
            Assert.Equal( 0, Run( "Transcribe 5.0", "download", "hidden", "x" ) );
            Assert.Equal( "en", culture );
            // Boxes collects across both runs in this test, so index 1 is the box from the second
            // run.
            Assert.EndsWith( "Please connect a suitable smart key and click Retry.", Boxes[ 1 ] );
        }

        [Fact]
        public void GetExitsOneOnlyWhenActivatedAndSetsNoCulture()
        {
            // French is set first so that the last check shows "get" leaves the UI culture alone
            // even when "de" is passed.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo( "fr" );
            // With no license simulated, get exits 0; a full license that is not ACTIVATED also
            // exits 0, and only the activated one exits 1.
            Assert.Equal( 0, Run( "Transcribe 5.0", "get", "de" ) );
            DongleLicenseManager.Simulate( null, new SimulatedLicense { Id = T5, Full = true } );
            Assert.Equal( 0, Run( "Transcribe 5.0", "get" ) );
            DongleLicenseManager.Simulate( null, new SimulatedLicense { Id = T5, Full = true, State = DongleLicenseState.ACTIVATED } );
            Assert.Equal( 1, Run( "Transcribe 5.0", "get", "de" ) );
            Assert.Equal( "fr", Thread.CurrentThread.CurrentUICulture.Name );
            Assert.Empty( Boxes );
        }
    }

    public class DownloadTests : ToolRun
    {
        [Fact]
        public void WindowAsksForAKeyThenMovesTheLicenseAndLogsTheUse()
        {
            string usage = DirectoryHelper.addMissingBackslash( DirectoryHelper.LOCAL_USER_PREF_FOLDER ) + "usage_data";
            // The usage file may already hold lines from earlier runs, so only the one new line is
            // counted.
            int linesBefore = File.Exists( usage ) ? File.ReadAllLines( usage ).Length : 0;
            var key = new SimulatedKey { SerialNumber = "SK-1", License = new SimulatedLicense { Id = T5, Full = true } };
            // When the box asks for a key, the simulated key is plugged in and Retry is answered.
            // The tool then finds the key, so exactly one box is shown.
            Answer = box => { DongleLicenseManager.Simulate( key, null ); return DialogResult.Retry; };
            string[] seen = null;
            OnWindow = form =>
            {
                string before = Text( form, "lblLicenseStateValue" ), serial = Text( form, "lblSerialNumber" );
                // Clicking moves the key's full license to this PC, which changes the state label
                // read next.
                Field<Button>( form, "btnGetSetLicense" ).PerformClick();
                seen = new[] { before, serial, Text( form, "lblLicenseStateValue" ) };
                Field<Button>( form, "btnClose" ).PerformClick();
            };
            Assert.Equal( 1, Run( "Transcribe 5.0", "download" ) );
            Assert.Single( Boxes );
            Assert.Equal( new[] { "Smart key with a full license connected", "Serial number: SK-1", "Full license on this PC" }, seen );

            string[] lines = File.ReadAllLines( usage );
            Assert.Equal( linesBefore + 1, lines.Length );
            // Each usage line is Base64 of UTF-8 text whose fields are separated by three spaces:
            // a local timestamp with milliseconds, the license id name and the machine name in
            // upper case.
            string[] logged = Encoding.UTF8.GetString( Convert.FromBase64String( lines.Last() ) ).Split( new[] { "   " }, StringSplitOptions.None );
            Assert.InRange( DateTime.Now - DateTime.ParseExact( logged[ 0 ], "yyyy-MM-dd HH:mm:ss.fff", null ), TimeSpan.Zero, TimeSpan.FromMinutes( 1 ) );
            Assert.Equal( new[] { "APP_T5_FOR_GALNENIA_PROT7", Environment.MachineName.ToUpper() }, logged.Skip( 1 ) );
        }

        [Fact]
        public void ThirtyDayKeyIsOfferedWithDaysLeftButNotForSE60Ids()
        {
            // A license without Full counts as 30-day. The tool first shows a "30-day license
            // found" box, answered OK here, and then the window shows the days left.
            DongleLicenseManager.Simulate( new SimulatedKey { SerialNumber = "SK-30", License = new SimulatedLicense { Id = T5 } }, null );
            Answer = box => DialogResult.OK;
            string state = null;
            OnWindow = form => { state = Text( form, "lblLicenseStateValue" ); form.Close(); };
            Assert.Equal( 1, Run( "Transcribe 5.0", "download" ) );
            Assert.StartsWith( "30-day license found|", Boxes.Single() );
            Assert.Equal( "30-day license on this PC\n30 days left", state );

            // A 608 id takes no 30-day licence: the box asks for a full key, and Cancel ends with 0.
            Product = PD608;
            DongleLicenseManager.Simulate( new SimulatedKey { SerialNumber = "SK-30", License = new SimulatedLicense { Id = PD608 } }, null );
            Answer = box => DialogResult.Cancel;
            // Boxes[1] is checked because the first run's box sits at index 0.
            Assert.Equal( 0, Run( "SpeechExec Pro Dictate", "download" ) );
            Assert.StartsWith( "Error|No smart key with a full license for Pro Dictate is connected.", Boxes[ 1 ] );
        }

        [Fact]
        public void OldKeyDisablesTheButton()
        {
            // An old key still lets the window open (exit 1), but the get/set button is disabled.
            DongleLicenseManager.Simulate( new SimulatedKey { SerialNumber = "OLD-1", Old = true }, null );
            bool enabled = true;
            OnWindow = form => { enabled = Field<Button>( form, "btnGetSetLicense" ).Enabled; form.Close(); };
            Assert.Equal( 1, Run( "Transcribe 5.0", "download" ) );
            Assert.False( enabled );
        }

        [Fact]
        public void HiddenDownloadNeedsASuitableKey()
        {
            // With nothing connected, the hidden download exits 0 after one error box. With a full
            // key it exits 1 and adds no box, so Boxes stays single.
            Assert.Equal( 0, Run( "Transcribe 5.0", "download", "hidden" ) );
            Assert.Equal( "Error|No smart key with a full or 30-day license for Transcribe 5.0 is connected.", Boxes.Single() );
            DongleLicenseManager.Simulate( new SimulatedKey { SerialNumber = "SK-3", License = new SimulatedLicense { Id = T5, Full = true } }, null );
            Assert.Equal( 1, Run( "Transcribe 5.0", "download", "hidden" ) );
            Assert.Single( Boxes );
        }
    }

    public class UploadTests : ToolRun
    {
        /// <summary>
        /// The upload test creates this LocalMachine key empty and expects the tool to delete it.
        /// Writing under LocalMachine needs rights to change that hive.
        /// </summary>
        private const string EXEC_KEY = @"SOFTWARE\Zentevik Speech\GALNENIA.SpeechExec.D";

        [Fact]
        public void WindowOpensOnlyWithAFullLicenseOnThisPC()
        {
            Assert.Equal( 0, Run( "Transcribe 5.0", "upload" ) );
            // A PC license without Full is treated like no license, so both runs show the same
            // error and never open the window.
            DongleLicenseManager.Simulate( null, new SimulatedLicense { Id = T5, SerialNumber = "SK-5" } );
            Assert.Equal( 0, Run( "Transcribe 5.0", "upload" ) );
            Assert.Equal( new[] { "Error|No full license was found on this PC.", "Error|No full license was found on this PC." }, Boxes );
        }

        [Fact]
        public void WindowMovesTheLicenseBackAndRemovesTheEmptyRegistryKey()
        {
            var key = new SimulatedKey { SerialNumber = "SK-2" };
            // The key and the PC license carry the same serial number, SK-2.
            DongleLicenseManager.Simulate( key, new SimulatedLicense { Id = T5, Full = true, SerialNumber = "SK-2" } );
            Registry.LocalMachine.CreateSubKey( EXEC_KEY ).Close();
            string[] seen = null;
            OnWindow = form =>
            {
                string before = Text( form, "lblLicenseStateValue" );
                Field<Button>( form, "btnGetSetLicense" ).PerformClick();
                seen = new[] { before, Text( form, "lblLicenseStateValue" ) };
                form.Close();
            };
            Assert.Equal( 1, Run( "Transcribe 5.0", "upload" ) );
            Assert.Equal( new[] { "Full license on this PC", "Smart key with a full license connected" }, seen );
            // After the click the key holds the full license again, and the empty registry key is
            // gone.
            Assert.True( key.License.Full );
            Assert.Null( Registry.LocalMachine.OpenSubKey( EXEC_KEY ) );
        }

        [Fact]
        public void HiddenUploadNeedsAKeyThatTakesTheLicense()
        {
            DongleLicenseManager.Simulate( null, new SimulatedLicense { Id = T5, Full = true } );
            // A full PC license alone is not enough for a hidden upload: without a key to take the
            // license, it exits 0 with an error box.
            Assert.Equal( 0, Run( "Transcribe 5.0", "upload", "hidden" ) );
            Assert.Equal( "Error|No smart key for a 30-day license of Transcribe 5.0 is connected.", Boxes.Single() );
            var key = new SimulatedKey { SerialNumber = "SK-4" };
            DongleLicenseManager.Simulate( key, new SimulatedLicense { Id = T5, Full = true } );
            Assert.Equal( 1, Run( "Transcribe 5.0", "upload", "hidden" ) );
            // A connected key with no license takes the PC's license, so its License becomes set
            // and the run exits 1.
            Assert.NotNull( key.License );
        }
    }
}
