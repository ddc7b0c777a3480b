/*
 * Sets up the license dialog for the mode reported by the shared LicenseHelper instance, then
 * keeps calling requestLicense until a usable dongle license is found or the user gives up, and
 * stores that outcome for Initialized. The license state and serial number shown on screen come
 * from LicenseHelper raising SetLicenseInfoEvent, which setLicenseInfo handles. The action button
 * then downloads or uploads according to the same mode. Callers should check Initialized after
 * construction, because a failed or cancelled connection still produces a fully built form.
 */
using System;
using System.Windows.Forms;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing;
using Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool.Properties;
using SpExec.Core.UI.Resources;

namespace Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool
{
    public partial class FrmLicenseHandle : Form
    {
        /// <summary>
        /// Written once, at the end of the constructor, from the retry loop's outcome. It is only
        /// readable through Initialized.
        /// </summary>
        private bool m_bInitialized;

        public FrmLicenseHandle()
        {
            InitializeComponent();

            // Any mode other than Download or Upload keeps the designer's resource texts on the
            // instruction label and the button.
            if (LicenseHelper.I.ApplicationMode == enAppMode.Download)
            {
                lblGetSetLicenseInstruction.Text = Resources.TEXT_DOWNLOAD_LICENSE_INSTRUCTION;
                btnGetSetLicense.Text = Resources.TEXT_DOWNLOAD_LICENSE;
            }
            else if (LicenseHelper.I.ApplicationMode == enAppMode.Upload)
            {
                lblGetSetLicenseInstruction.Text = Resources.TEXT_UPLOAD_LICENSE_INSTRUCTION;
                btnGetSetLicense.Text = Resources.TEXT_UPLOAD_LICENSE;
            }

            // Subscribed before the loop so that any SetLicenseInfoEvent raised during
            // requestLicense updates the labels.
            LicenseHelper.I.SetLicenseInfoEvent += setLicenseInfo;

            bool bConnected = false;
            // The loop ends either with bConnected set to true or through a break. Every break
            // leaves bConnected false, so Initialized then reports false.
            while (!bConnected)
            {
                try
                {
                    LicenseHelper.I.requestLicense();

                    // For upload, a successful requestLicense is not enough. The acquired state
                    // must be StateExists, otherwise the error is shown and the loop ends without
                    // a retry.
                    if (LicenseHelper.I.ApplicationMode == enAppMode.Upload &&
                        LicenseHelper.I.DongleLicenseInfo.AcquiredLicenseState != DongleLicenseState.StateExists)
                    {
                        // Only for upload, we have to be sure that full license is connected.
                        MessageBox.Show(Resources.MESSAGE_ERROR_NO_FULL_LICENSE_FOUND_ON_PC, Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    else
                        bConnected = true;
                }
                catch
                {
                    // Any exception from requestLicense or from the state check lands here. Upload
                    // gives up at once, while download offers recovery paths.
                    if (LicenseHelper.I.ApplicationMode == enAppMode.Upload)
                    {
                        // On upload we need a full license dongle connected, so we can not recover from the error..
                        MessageBox.Show(Resources.MESSAGE_ERROR_NO_FULL_LICENSE_FOUND_ON_PC, Strings.ERROR_GENERIC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    else
                    {
                        // On download, every route through this branch ends in a break on Cancel,
                        // in success, or in a fall-through that runs requestLicense again on
                        // Retry.
                        DialogResult dlgRes;
                        // On download we just have to connect any dongle, so first we check if there is any available dongle.
                        bool bSE60Dongle = LicenseHelper.I.DongleLicenseManager.IsSE60License(LicenseHelper.I.ApplicationType);
                        if (!bSE60Dongle && LicenseHelper.I.DongleLicenseManager.IsConnectedDongleAvailableForDownload(LicenseHelper.I.ApplicationType, false))
                        {
                            // If there is a 30-days or 60-days dongle connected, we can download a 30-days license.
                            dlgRes = MessageBox.Show(Resources.MESSAGE_CONFIRM_DOWNLOADING_30DAY_LICENSE, 
                                        Resources.TEXT_30DAY_LICENSE_FOUND, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                            // OK goes on to innerDownloadLicense(false). If it returns true the
                            // loop ends connected, and if it returns false a Retry/Cancel prompt
                            // follows.
                            if (dlgRes == DialogResult.Cancel)
                            {
                                // Download is cancelled. We lose opportunity.
                                break;
                            }
                            else
                            {
                                // There is an 30-days dongle, user requested 30-days download..
                                if (LicenseHelper.I.innerDownloadLicense(false))
                                    bConnected = true;
                                else
                                {
                                    // The 30-days download failed, so the user has to connect a suitable dongle..
                                    string strErrorMessage = LicenseHelper.I.DongleLicenseManager.IsSE60License(LicenseHelper.I.ApplicationType) ? Resources.MESSAGE_ERROR_NO_RECOVERY_LICENSE_DONGLE_CONNECTED : Resources.MESSAGE_ERROR_NO_30DAY_LICENSE_DONGLE_CONNECTED;
                                    // The combined text is passed to string.Format with only the
                                    // app name, so the resource texts may use only the {0}
                                    // placeholder. A higher index would throw out of the catch
                                    // block and out of the constructor.
                                    strErrorMessage = strErrorMessage + "\n" + Resources.MESSAGE_ERROR_PLEASE_CONNECT_DONGLE;
                                    string strAppName = LicenseHelper.I.DongleLicenseManager.ConvertLicenseIdToProperAppName(LicenseHelper.I.ApplicationType);
                                    dlgRes = MessageBox.Show(string.Format(strErrorMessage, strAppName), Strings.ERROR_GENERIC_TITLE,
                                                                                MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                                    // Retry falls through to the next iteration, which calls
                                    // requestLicense again from the start.
                                    if (dlgRes == DialogResult.Cancel)
                                    {
                                        // Download is cancelled. We lose opportunity.
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Otherwise, we have to connect a full license dongle..
                            string strErrorMessage = bSE60Dongle ? Resources.MESSAGE_ERROR_NO_FULL_LICENSE_DONGLE_CONNECTED : Resources.MESSAGE_ERROR_NO_FULL_OR_30DAY_LICENSE_DONGLE_CONNECTED;
                            // bSE60Dongle was computed once at the start of this failure and picks
                            // between the full-only message and the full-or-30-day message.
                            strErrorMessage = strErrorMessage + "\n" + Resources.MESSAGE_ERROR_PLEASE_CONNECT_DONGLE;
                            string strAppName = LicenseHelper.I.DongleLicenseManager.ConvertLicenseIdToProperAppName(LicenseHelper.I.ApplicationType);
                            dlgRes = MessageBox.Show(string.Format(strErrorMessage, strAppName), Strings.ERROR_GENERIC_TITLE,
                                                                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                            // Retry repeats the whole attempt, including the availability check,
                            // so connecting a suitable dongle in the meantime can change which
                            // branch runs.
                            if (dlgRes == DialogResult.Cancel)
                            {
                                // Download is cancelled. We lose opportunity.
                                break;
                            }
                        }
                    }
                }
            }

            m_bInitialized = bConnected;
        }

        public bool Initialized
        {
            get { return m_bInitialized; }
        }

        /// <summary>
        /// Maps the state to display text. A state not listed in the switch leaves the value label
        /// empty. Only StateTrialExists appends a days-left line.
        /// </summary>
        private void setLicenseInfo(DongleLicenseState licenseState, string strSerialNumber, float fRemainingTime)
        {
            string strLicenseState = "";
            bool bTrial = false;
            switch(licenseState)
            {
                case DongleLicenseState.StateNone:
                    strLicenseState = Resources.TEXT_NO_LICENSE; break;

                case DongleLicenseState.StateTrialExists:
                    strLicenseState = Resources.TEXT_30DAY_LICENSE_DOWNLOADED; bTrial = true; break;

                case DongleLicenseState.StateExists:
                    strLicenseState = Resources.TEXT_FULL_LICENSE_DOWNLOADED; break;

                case DongleLicenseState.StateLicenseDonglePresent:
                    strLicenseState = Resources.TEXT_FULL_LICENSE_DONGLE_CONNECTED; break;

                case DongleLicenseState.StateOldDonglePresent:
                    strLicenseState = Resources.TEXT_OLD_DONGLE_CONNECTED; break;
            }

            // If setting this caption changes the label's size, lblLicenseState_SizeChanged
            // re-lays out the value label next to it.
            lblLicenseState.Text = Resources.TEXT_LICENSE_STATE + ":";
            lblLicenseStateValue.Text = strLicenseState;
            // Remaining time is rounded up, so 12.2 becomes 13 in the days-left text.
            if (bTrial)
                lblLicenseStateValue.Text += "\n" + string.Format(Resources.TEXT_DAYS_LEFT, Math.Ceiling(fRemainingTime));
            lblSerialNumber.Text = Resources.TEXT_SERIAL_NUMBER + ": " + strSerialNumber;

            // The button is disabled for no license or an old dongle. This method never re-enables
            // it, so a later event with a different state leaves it disabled.
            if (licenseState == DongleLicenseState.StateNone ||
                licenseState == DongleLicenseState.StateOldDonglePresent)
            {
                btnGetSetLicense.Enabled = false;
            }
        }

        private void lblLicenseState_SizeChanged(object sender, EventArgs e)
        {
            // Places the value label just right of the caption and stretches it to the group box
            // edge less one pixel. For example, caption Left 6 and Width 80 with a group width of
            // 300 give Left 86 and Width 213.
            lblLicenseStateValue.Left = lblLicenseState.Left + lblLicenseState.Width;
            lblLicenseStateValue.Width = grpLicenseInfo.Width - (lblLicenseState.Width + lblLicenseState.Left + 1);
        }

        private void btnGetSetLicense_Click(object sender, EventArgs e)
        {
            // The mode is checked again here, so a mode other than Download or Upload makes the
            // button do nothing.
            if (LicenseHelper.I.ApplicationMode == enAppMode.Download)
            {
                // Only a true result moves focus to the close button. A false result shows nothing
                // here and leaves focus where it was.
                if(LicenseHelper.I.downloadLicense())
                {
                    btnClose.Focus();
                }
            }
            else if (LicenseHelper.I.ApplicationMode == enAppMode.Upload)
            {
                if (LicenseHelper.I.uploadLicense())
                {
                    btnClose.Focus();
                }
            }
        }

        /// <summary>
        /// The designer also makes this the CancelButton with DialogResult Cancel, so pressing Esc
        /// closes the form too. Under ShowDialog the caller receives Cancel.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
