// Stand-in for the UI library's shared strings: only the member the tool reads.
namespace SpExec.Core.UI.Resources
{
    public static class Strings
    {
        /// <summary>
        /// The title of every error box.
        /// </summary>
        public static string ERROR_GENERIC_TITLE
        {
            get { return "Error"; }
        }
    }
}
