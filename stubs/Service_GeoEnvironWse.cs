// Stand-in for the GeoEnviron web service proxy (WebReference), an outside server that cannot be had here.
// It does the same work as the substitute stand-in and hands every call on to it; mail goes to the
// site's Config folder, which the real service has no need of.
using System.Web.Hosting;

namespace WebReference
{
    public class Service_GeoEnvironWse : WsGESubstitute.Service_Substitute
    {
        // The real proxy signs its SOAP messages by this policy; with no SOAP here there is nothing to sign
        public void SetPolicy(string policyName)
        {
        }

        public bool SendMail(string from, string to, string subject, byte[] body, string hash)
        {
            return SendMail(from, to, subject, body, hash, HostingEnvironment.MapPath("~/Config"));
        }
    }
}
