/*
 * Stand-in for the OpenPop.NET library (namespaces OpenPop.Pop3 and OpenPop.Mime), which is not
 * served here. It holds only the members that PopMailWidget calls and hands the POP3 work to
 * MailKit's Pop3Client. Message numbers are 1-based as in POP3; MailKit counts from 0.
 */
using System.Net.Mail;
using MimeKit;

namespace OpenPop.Pop3
{
    public class Pop3Client : System.IDisposable
    {
        private MailKit.Net.Pop3.Pop3Client m_Client = new MailKit.Net.Pop3.Pop3Client();

        public void Connect(string hostname, int port, bool useSsl)
        {
            m_Client.Connect(hostname, port, useSsl);
        }

        public void Authenticate(string username, string password)
        {
            m_Client.Authenticate(username, password);
        }

        public int GetMessageCount()
        {
            return m_Client.GetMessageCount();
        }

        public OpenPop.Mime.Message GetMessage(int messageNumber)
        {
            return new OpenPop.Mime.Message(m_Client.GetMessage(messageNumber - 1));
        }

        public void Disconnect()
        {
            m_Client.Disconnect(true);
        }

        public void Dispose()
        {
            m_Client.Dispose();
        }
    }
}

namespace OpenPop.Mime
{
    public class Message
    {
        private MimeMessage m_Message;

        public Message(MimeMessage message)
        {
            m_Message = message;
        }

        public MailMessage ToMailMessage()
        {
            MailMessage mail = new MailMessage();
            mail.Subject = m_Message.Subject ?? "";
            MailboxAddress from = null;
            foreach (MailboxAddress mailbox in m_Message.From.Mailboxes)
            {
                from = mailbox;
                break;
            }
            if (from != null)
                mail.From = new MailAddress(from.Address, from.Name);
            mail.Body = m_Message.TextBody ?? "";
            return mail;
        }
    }
}
