using Atom.Core;
using System.Formats.Asn1;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;


namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// Gives methods to validate certificates
    /// </summary>
    public static class GrpcCertificateHelper
    {

        /// <summary>
        /// Validate certificates
        /// </summary>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        public static Result<string> ValidateCertificate(X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // If there are no policy errors, validation is successful.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return Result.Ok(string.Empty);

            // Stays null when the errors are a combination of flags, since the switch matches
            // single values only, so Fail then carries a null message.
            string msg = null;

            // Handle specific policy errors.
            switch (sslPolicyErrors)
            {
                case SslPolicyErrors.RemoteCertificateNotAvailable:
                    msg = "Certificate not available";
                    break;
                case SslPolicyErrors.RemoteCertificateNameMismatch:
                    msg = "Certificate name mismatch";
                    break;
                // Each chain status becomes one line of "Status - StatusInformation"; with no
                // chain the failure message is empty.
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    StringBuilder sb = new StringBuilder();

                    if (chain != null && chain.ChainStatus != null)
                    {
                        foreach (X509ChainStatus status in chain.ChainStatus)
                        {
                            sb.AppendLine($"{status.Status} - {status.StatusInformation}");
                        }
                    }

                    return Result.Fail<string>(sb.ToString());
               
            }

            // If none of the specific conditions are met, return our custom message.
            return Result.Fail<string>(msg);
        }

    }
}
