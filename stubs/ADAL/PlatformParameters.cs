// Stand-in for ADAL's IPlatformParameters, Android PlatformParameters and AuthenticationAgentContinuationHelper: the sign-in shows no UI here, so no activity is used or continued.
using Android.App;
using Android.Content;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public interface IPlatformParameters
    {
    }

    public class PlatformParameters : IPlatformParameters
    {
        /// <summary>The real library shows its sign-in page over this activity.</summary>
        public PlatformParameters(Activity callerActivity)
        {
        }
    }

    public static class AuthenticationAgentContinuationHelper
    {
        /// <summary>
        /// The real library finishes a waiting interactive sign-in with the result of its sign-in
        /// activity. Here sign-in completes in-process, so no request is ever waiting and every
        /// activity result belongs to someone else: it is left alone.
        /// </summary>
        public static void SetAuthenticationAgentContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
