// Stand-in for the dictation object of the UI library: only its licensing part, which hands on to
// the smart-key stand-in in DongleLicensing.cs.
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing.Exceptions;

namespace SpExec.Core.UI
{
    public class SpeechExecDictation
    {
        private readonly EnterpriseLicensing m_licensing = new EnterpriseLicensing();

        public EnterpriseLicensing EnterpriseLicensing
        {
            get { return m_licensing; }
        }
    }

    public class EnterpriseLicensing
    {
        private DongleLicenseManager m_dongleLicMan;

        /// <summary>
        /// Sets the licence id that this application asks for; the key manager exists from then on.
        /// </summary>
        public void Initialize( object owner, int options, int licenseId )
        {
            m_dongleLicMan = new DongleLicenseManager( (DongleLicenseId) licenseId );
        }

        public DongleLicenseManager DongleLicenseManager
        {
            get { return m_dongleLicMan; }
        }

        /// <summary>
        /// Throws when there is no licence on this PC and no key that holds one.
        /// </summary>
        public void RequestLicense()
        {
            if( m_dongleLicMan.LicenseInformation.AcquiredLicenseState == DongleLicenseState.StateNone )
            {
                throw new DongleBaseException( "No license was found." );
            }
        }
    }
}
