// Stand-in for the smart-key licensing library. The USB smart key is a device, so this keeps in
// memory this PC's licence and at most one connected key. At start no key is connected and this PC
// holds no licence; only a test's own call to DongleLicenseManager.Simulate changes that.
using System;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing.Exceptions;

namespace Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing
{
    public enum DongleLicenseId
    {
        APP_PD608_FOR_GALNENIA_PROT7,
        APP_PT608_FOR_GALNENIA_PROT7,
        APP_T608_FOR_GALNENIA_PROT7,
        APP_EPP_FOR_PROT7,
        APP_PD5_FOR_GALNENIA_PROT7,
        APP_PT5_FOR_GALNENIA_PROT7,
        APP_T5_FOR_GALNENIA_PROT7
    }

    public enum DongleLicenseState
    {
        StateNone,
        StateTrialExists,
        StateExists,
        StateLicenseDonglePresent,
        StateOldDonglePresent,
        ACTIVATED
    }

    public class DongleLicenseInformation
    {
        public DongleLicenseState AcquiredLicenseState { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>Days left of a 30-day licence.</summary>
        public float RemainingTime { get; set; }
    }

    /// <summary>A licence for one id, full or for 30 days.</summary>
    public class SimulatedLicense
    {
        public DongleLicenseId Id;
        public bool Full;
        public string SerialNumber;
        public DateTime Downloaded = DateTime.Now;
        /// <summary>When set, the state reported while this PC holds the licence.</summary>
        public DongleLicenseState? State;
    }

    /// <summary>A connected key with at most one licence; an old key holds nothing that can be moved.</summary>
    public class SimulatedKey
    {
        public string SerialNumber;
        public bool Old;
        public SimulatedLicense License;
    }

    public class DongleLicenseManager
    {
        private static SimulatedKey s_key;
        private static SimulatedLicense s_pcLicense;
        private readonly DongleLicenseId m_id;

        internal DongleLicenseManager( DongleLicenseId id )
        {
            m_id = id;
        }

        /// <summary>
        /// For tests only: connects a key (null for none) and sets this PC's licence (null for none).
        /// </summary>
        public static void Simulate( SimulatedKey key, SimulatedLicense pcLicense )
        {
            s_key = key;
            s_pcLicense = pcLicense;
        }

        public DongleLicenseInformation LicenseInformation
        {
            get
            {
                DongleLicenseInformation info = new DongleLicenseInformation { AcquiredLicenseState = DongleLicenseState.StateNone, SerialNumber = "" };
                if( s_pcLicense != null && s_pcLicense.Id == m_id )
                {
                    info.AcquiredLicenseState = s_pcLicense.State ?? ( s_pcLicense.Full ? DongleLicenseState.StateExists : DongleLicenseState.StateTrialExists );
                    info.SerialNumber = s_pcLicense.SerialNumber;
                    if( !s_pcLicense.Full )
                    {
                        info.RemainingTime = (float) ( 30 - ( DateTime.Now - s_pcLicense.Downloaded ).TotalDays );
                    }
                }
                else if( s_key != null && ( s_key.Old || IsConnectedDongleAvailableForDownload( m_id, true ) ) )
                {
                    info.AcquiredLicenseState = s_key.Old ? DongleLicenseState.StateOldDonglePresent : DongleLicenseState.StateLicenseDonglePresent;
                    info.SerialNumber = s_key.SerialNumber;
                }
                return info;
            }
        }

        public bool IsConnectedDongleAvailableForDownload( DongleLicenseId id, bool bFullLicense )
        {
            return s_key != null && !s_key.Old && s_key.License != null && s_key.License.Id == id && s_key.License.Full == bFullLicense;
        }

        public void DownloadLicense( DongleLicenseId id, bool bFullLicense )
        {
            if( !IsConnectedDongleAvailableForDownload( id, bFullLicense ) )
            {
                throw new DongleBaseException( "The connected key holds no such license." );
            }
            s_pcLicense = s_key.License;
            s_pcLicense.SerialNumber = s_key.SerialNumber;
            s_pcLicense.Downloaded = DateTime.Now;
            s_key.License = null;
        }

        public bool IsConnectedDongleAvailableForUpload( DongleLicenseId id )
        {
            return s_pcLicense != null && s_pcLicense.Id == id && s_key != null && !s_key.Old && ( s_key.License == null || !s_key.License.Full );
        }

        public void UploadLicense( DongleLicenseId id )
        {
            if( !IsConnectedDongleAvailableForUpload( id ) )
            {
                throw new DongleBaseException( "The license cannot be moved onto the connected key." );
            }
            s_key.License = s_pcLicense;
            s_pcLicense = null;
        }

        /// <summary>
        /// True for the ids whose licence may only come from a key with a full licence.
        /// </summary>
        public bool IsSE60License( DongleLicenseId id )
        {
            return id.ToString().Contains( "608" );
        }

        public string ConvertLicenseIdToProperAppName( DongleLicenseId id )
        {
            switch( id )
            {
                case DongleLicenseId.APP_PD608_FOR_GALNENIA_PROT7: return "Pro Dictate";
                case DongleLicenseId.APP_PT608_FOR_GALNENIA_PROT7: return "Pro Transcribe";
                case DongleLicenseId.APP_T608_FOR_GALNENIA_PROT7: return "Transcribe";
                case DongleLicenseId.APP_PD5_FOR_GALNENIA_PROT7: return "Pro Dictate 5.0";
                case DongleLicenseId.APP_PT5_FOR_GALNENIA_PROT7: return "Pro Transcribe 5.0";
                case DongleLicenseId.APP_T5_FOR_GALNENIA_PROT7: return "Transcribe 5.0";
                default: return "Enterprise";
            }
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing.Exceptions
{
    public class DongleBaseException : Exception
    {
        public DongleBaseException( string message ) : base( message )
        {
        }

        public string LocalizedMessage
        {
            get { return Message; }
        }
    }
}
