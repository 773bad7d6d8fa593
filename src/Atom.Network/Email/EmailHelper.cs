/*
 * Sends one email through SMTP with MailKit and MimeKit. The connection and login settings are
 * static fields shared by all callers, so they must be set before SendMail runs and they apply
 * process-wide. SendMail connects, picks the TLS mode, authenticates unless the method is None,
 * builds the message, sends it and disconnects. It reports the outcome through its return value
 * instead of throwing: null on success, the exception text otherwise. IsEmailAddressValid is a
 * separate shape check on an address string.
 */
using System;
using System.Collections.Generic;
using MailKit;
using MailKit.Net.Smtp;
using MimeKit;
using MailKit.Security;
using System.Net;

namespace Atom.Network.Email
{
    /// <summary>
    /// Permet l'envoie d'emails via SMTP.
    /// </summary>
    public class EmailHelper
    {        
        public const string TestSubject = "EmailHelper Test Subject";

        private static string _smtpHost;
        private static int _smtpPort;
        private static bool _enableSsl;
        private static SmtpConnectionType _smtpConnectionType;
        private static SmtpAuthMethod _smtpAuthMethod;
        private static string _smtpUserName;
        private static string _smtpPassword;
        private static string _smtpDomain;

        public static string SmtpHost { get => _smtpHost; set => _smtpHost = value; }
        public static int SmtpPort { get => _smtpPort; set => _smtpPort = value; }
        public static bool EnableSsl { get => _enableSsl; set => _enableSsl = value; }
        public static SmtpConnectionType SmtpConnectionType { get => _smtpConnectionType; set => _smtpConnectionType = value; }
        public static SmtpAuthMethod SmtpAuthMethod { get => _smtpAuthMethod; set => _smtpAuthMethod = value; }
        public static string SmtpUserName { get => _smtpUserName; set => _smtpUserName = value; }
        public static string SmtpPassword { get => _smtpPassword; set => _smtpPassword = value; }
        public static string SmtpDomain { get => _smtpDomain; set => _smtpDomain = value; }

        public static string SendMail(string from, List<string> to, List<string> cc, List<string> bcc, string subject, string body, bool isBodyHtml = false)
        {
            try
            {
                using (var client = new SmtpClient())
                {
                    // Determiner les infos de sercurité de connection
                    SecureSocketOptions sslOption = SecureSocketOptions.None;
                    // With EnableSsl false the connection stays plain whatever SmtpConnectionType
                    // says; with it true, STARTTLS upgrades after connecting and SSL_TLS
                    // negotiates TLS at connect time.
                    if (_enableSsl)
                    { 
                        sslOption = _smtpConnectionType == SmtpConnectionType.STARTTLS? 
                                    SecureSocketOptions.StartTls : SecureSocketOptions.SslOnConnect;
                    }

                    // Connect to SMTP
                    client.Connect(_smtpHost, _smtpPort, sslOption);
                    // A null password or domain becomes an empty string; the user name is passed
                    // through as is.
                    NetworkCredential nc = new NetworkCredential(_smtpUserName, _smtpPassword ?? string.Empty, _smtpDomain ?? string.Empty);

                    // Determiner la méthode d'authentification
                    SaslMechanism smechanism = null;

                    // Authentication runs for every mode except None, which sends without
                    // authenticating.
                    switch (_smtpAuthMethod)
                    {
                        // PLAIN sends the password base64-encoded, while CRAM-MD5 sends a keyed
                        // hash of a server challenge.
                        case SmtpAuthMethod.NormalPassword:
                            smechanism = new SaslMechanismPlain(nc);
                            break;

                        case SmtpAuthMethod.EncryptedPassword:
                            smechanism = new SaslMechanismCramMd5(nc);
                            break;

                        case SmtpAuthMethod.None:
                            smechanism = new SaslMechanismAnonymous(nc);
                            break;
                        default:                            
                            break;
                    }

                    // Authentification SMTP
                    if (_smtpAuthMethod != SmtpAuthMethod.None)
                        client.Authenticate(smechanism);

                    // Préparation du email
                    var message = new MimeMessage();
                    // The inner try disposes the MimeMessage on any failure while building or
                    // sending; the outer catch then turns the exception into the returned text.
                    try
                    {
                        message.From.Add(new MailboxAddress(string.Empty, from));

                        // to must not be null: a null list throws here and comes back as the
                        // returned error text, whereas null cc and bcc are skipped.
                        foreach (var t in to)
                            message.To.Add(new MailboxAddress(string.Empty, t));

                        if (cc != null)
                        {
                            foreach (var t in cc)
                                message.Cc.Add(new MailboxAddress(string.Empty, t));
                        }

                        if (bcc != null)
                        {
                            foreach (var t in bcc)
                                message.Bcc.Add(new MailboxAddress(string.Empty, t));
                        }

                        message.Subject = subject;
                        // isBodyHtml selects the MIME subtype, text/html or text/plain.
                        var bodyPart = new TextPart(isBodyHtml ? "html" : "plain")
                        {
                            Text = body
                        };
                        message.Body = bodyPart;
                        
                        // Envoie du mail
                        client.Send(message);

                        // Déconnexion
                        client.Disconnect(true);                        
                    }
                    finally
                    {
                        message.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Example: a failure whose exception has an inner exception yields "outer text
                // inner text"; with no inner exception the text ends in a trailing space.
                return string.Format("{0} {1}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message);
            }

            // Null means the mail was sent.
            return null;
        }

        public static bool IsEmailAddressValid(string email)
        {
            if (email.Length < 6) return false;
            if (!email.Contains("@")) return false;
            if (!email.Contains(".")) return false;
            return true;
        }
    }
}
