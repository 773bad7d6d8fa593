/*
 * Choice between upgrading a plain connection (STARTTLS) and using TLS from the start.
 */
using System.ComponentModel;

namespace Atom.Network.Email
{
    public enum SmtpConnectionType
    {
        [Description("STARTTLS (explicit SSL)")]
        STARTTLS,
        [Description("SSL/TLS (implicit SSL)")]
        SSL_TLS
    }
}
