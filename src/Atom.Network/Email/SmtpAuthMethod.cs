/*
 * SMTP login methods; None is pinned at 99, and the Description texts give display names.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Atom.Network.Email
{
    public enum SmtpAuthMethod
    {
        [Description("Normal Password")]
        NormalPassword,
        [Description("Encrypted Password")]
        EncryptedPassword,
        None = 99
    }
}
