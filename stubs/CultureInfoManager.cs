// Stand-in for the shared resources library's CultureInfoManager: only the member the tool calls.
using System.Globalization;

namespace Zentevik.GALNENIA.SpeechExec.Common.Resources
{
    public static class CultureInfoManager
    {
        /// <summary>
        /// The culture for a language code such as "en" or "de"; an unknown code gives English.
        /// </summary>
        public static CultureInfo getCultureInfo( string language )
        {
            try
            {
                return CultureInfo.GetCultureInfo( language );
            }
            catch( CultureNotFoundException )
            {
                return CultureInfo.GetCultureInfo( "en" );
            }
        }
    }
}
