namespace Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool
{
    /// <summary>
    /// The mode named by the second command-line argument.
    /// </summary>
    public enum enAppMode
    {
        Download,
        Upload,
        Get
    }
}
