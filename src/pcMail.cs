/*
 * Sends SMTP mail through System.Web.Mail using settings held in fields: server, from address,
 * display name, recipients, subject, body, a semicolon-separated attachment list, format, priority
 * and body encoding. Constructors and properties set these, AddAttachFile appends to the
 * attachment list, and each SendSmtpMail overload overwrites the fields it takes before calling
 * SendSmtp, which checks the addresses, builds the message and sends it. Fields a send does not
 * take, such as CC, BCC and attachments, keep their values from earlier use, so a reused instance
 * sends them again.
 */
using System;
using System.Text;
using System.Web.Mail ;

namespace Root
{
    public class pcMail
    {
        #region 參數宣告
        /// <summary>
        /// The server, from address and display name start with preset values that the constructors
        /// and properties can replace.
        /// </summary>
        private string   _sMailServer = "192.168.17.8";
        private string   _sMailFrom   = "noreply@mail.example";
        private string   _sSender     = "APC" ;
        private string   _sMailTo     = "";
        private string   _sCC         = "";
        private string   _sBCC        = "";
        private string   _sSubject    = "";
        private string   _sBody       = "";
        /// <summary>
        /// Semicolon-separated file paths; an empty string means no attachments.
        /// </summary>
        private string   _sAttachFiles = "";

        private mailEncoding _mailEncoding = mailEncoding.UTF8;
        //預設是純文字
        private mailFormat _mailFormat = mailFormat.Text;
        private mailPriority _mailPriority = mailPriority.Normal;
        #endregion 

        #region 屬性
        //郵件伺服器位址
        public string Server
        {
            get { return _sMailServer; }
            set { _sMailServer = value; }
        }
        //Mail 寄件者顯示
        public string Sender
        {
            get { return _sSender; }
            set { _sSender = value; }
        }
        //寄件者 mail 位址
        public string From
        {
            get { return _sMailFrom ; }
            set { _sMailFrom = value ; }
        }
        //收件人位址
        public string To
        {
            get { return _sMailTo; }
            set { _sMailTo = value; }
        }
        //副本收件人
        public string CC
        {
            get { return _sCC ; }
            set { _sCC = value ; }
        }
        //密件副本收件人
        public string BCC
        {
            get { return _sBCC; }
            set { _sBCC = value; }
        }

        public string Subject
        {
            get { return _sSubject; }
            set { _sSubject = value; }
        }

        public string Body
        {
            get { return _sBody ; }
            set { _sBody = value; }
        }

        //附加檔案，如有多個檔案以分號(;)分隔
        public string AttachFiles
        {
            get { return _sAttachFiles ; }
            set { _sAttachFiles = value ; }
        }

        public mailFormat Format 
        {
            get {return _mailFormat ;}  
            set { _mailFormat = value ; }
        }

        public mailPriority Priority   
        { 
            get { return _mailPriority ; }
            set { _mailPriority = value ; }
        }
        public mailEncoding MailEncoding 
        { 
            get { return _mailEncoding ; }
            set { _mailEncoding = value ; }
        }
        #endregion

        /// <summary>
        /// The numeric values of mailFormat and mailPriority match System.Web.Mail.MailFormat and
        /// MailPriority, because SendSmtp converts them with a direct cast.
        /// </summary>
        public enum mailFormat : int { Html = 1, Text = 0, }
        public enum mailPriority : int { Normal = 0, High =2 , Low = 1,  }
        /// <summary>
        /// These members are turned into real encodings only by the switch in SendSmtp.
        /// </summary>
        public enum mailEncoding : int { ASCII = 1, Unicode  = 2,UTF7  = 4, UTF8 = 8,  }

        public pcMail( string sServer )
        {
            _sMailServer = sServer;
        }

        public pcMail(string sServer, string sFrom)
        {
            _sMailServer = sServer;
            _sMailFrom = sFrom ;
        }

        public pcMail(string sServer , string sFrom , string sSender )
        {
            _sMailServer = sServer;
            _sMailFrom = sFrom;
            _sSender = sSender ;
        }

        public void AddAttachFile( String sFilePath ) 
        {
            // The first path is stored as given and each later one is added after a semicolon,
            // giving "a.txt;b.txt" after two calls.
            if (_sAttachFiles == "")
            {
                _sAttachFiles = sFilePath;
            }
            else
            {
                _sAttachFiles += ";" + sFilePath;
            }
        } 

        /// <summary>
        /// Sets the recipient, subject and body, then sends with every other setting as currently
        /// held.
        /// </summary>
        public void SendSmtpMail(string sTo, string sSubject, string sBody)
        {
            _sMailTo = sTo;
            _sSubject = sSubject;
            _sBody = sBody;
            this.SendSmtp();
        }

        public void SendSmtpMail(string sFrom, string sTo, string sSubject, string sBody)
        {
            _sMailFrom = sFrom;
            _sMailTo = sTo ;
            _sSubject = sSubject;
            _sBody = sBody;
            this.SendSmtp();
        }
        
        public void SendSmtpMail(string sFrom, string sSender, string sTo, string sSubject, string sBody)
        {
            _sMailFrom = sFrom;
            _sSender = sSender ; 
            _sMailTo = sTo;
            _sSubject = sSubject;
            _sBody = sBody;
            this.SendSmtp();
        }

    
        private void SendSmtp()
        {
            // These checks run before the try block, so their RootExceptions reach the caller
            // directly instead of being wrapped again below. A from or to address with no "@" is
            // rejected with the "empty" message.
            if (this._sMailFrom.IndexOf("@") < 0)
            {
                throw new RootException("/pcMail/SendStmpMail", "Mail from address is empty");
            }
            if (this._sMailTo.IndexOf("@") < 0)
            {
                throw new RootException("/pcMail/SendStmpMail", "Mail to address is empty");
            }
            if (this._sMailTo.IndexOf("@") < 1 || this._sMailTo.IndexOf(".") < 1 ||
                (this._sCC.Length > 0 && (this._sCC.IndexOf("@") < 1 || this._sCC.IndexOf(".") < 1)) ||
                (this._sBCC.Length > 0 && (this._sBCC.IndexOf("@") < 1 || this._sBCC.IndexOf(".") < 1))
            )
            {
                throw new RootException("/pcMail/SendStmpMail", "Invalid mail address");
            }

            System.Web.Mail.MailMessage mailMessage = new System.Web.Mail.MailMessage();
            try
            {
                // SmtpServer is a static property, so it applies to the whole process and is set
                // again on every send.
                System.Web.Mail.SmtpMail.SmtpServer = this._sMailServer;

                // With a display name the From value becomes "Name" <address>; with an empty name
                // the bare address is used.
                if (this._sSender == "")
                {
                    mailMessage.From = this._sMailFrom;
                }
                else
                {
                    mailMessage.From = "\""+ this._sSender +"\" <"+_sMailFrom +">";
                }
                mailMessage.To = this._sMailTo;
                mailMessage.Subject = this._sSubject;
                mailMessage .Body = this._sBody;
                mailMessage.Cc = this._sCC;
                mailMessage.Bcc = this._sBCC;
                // These direct casts depend on the matching enum values noted above.
                mailMessage.BodyFormat = (MailFormat)this._mailFormat;
                mailMessage.Priority = (MailPriority)this._mailPriority;
                mailMessage.UrlContentBase = "http://www.contoso.com/images";
                mailMessage.UrlContentLocation = "http://www.contoso.com/images";
            
                // Any value outside the four members, which an int cast can produce, falls back to
                // UTF-8.
                switch (this._mailEncoding)
                {
                    case mailEncoding.ASCII :
                        mailMessage.BodyEncoding = System.Text.Encoding.ASCII ;
                        break ;
                    case mailEncoding.Unicode:
                        mailMessage.BodyEncoding = System.Text.Encoding.Unicode ;
                        break;
                    case mailEncoding.UTF7:
                        mailMessage.BodyEncoding = System.Text.Encoding.UTF7;
                        break;
                    case mailEncoding.UTF8:
                        mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                        break;
                    default:
                        mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                        break;

                }

                if (this._sAttachFiles != "")
                {
                    char[] sSplitChar = { ';' };
                    MailAttachment mailAttach;
                    // Each semicolon-separated segment, in order, becomes one attachment.
                    foreach (string sFile in this._sAttachFiles.Split(sSplitChar))
                    {
                        mailAttach = new MailAttachment(sFile);
                        mailMessage.Attachments.Add(mailAttach);
                        mailAttach = null;
                    }
                }
            
                System.Web.Mail.SmtpMail.Send(mailMessage);
            }
            catch (Exception e)
            {
                // Any failure while building or sending is rethrown as a RootException that keeps
                // only the original message.
                throw new RootException("/pcMail/SendStmpMail", e.Message);
            }
            finally
            {
                //回收記憶體
                System.GC.Collect();
                mailMessage = null;
            }
        }
        
    }
}
