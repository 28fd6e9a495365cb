/*
 * Sends mail through System.Web.Mail using the SMTP server named in each call, appending a fixed
 * confidentiality notice to the body, and checks address syntax with a regular expression. Every
 * sendEmail overload reports success as a boolean. The second passes an empty attachment list to
 * the third, which builds the message with a body format, an optional notice and file attachments.
 */
using System.Collections;
using System.Web.Mail;
using System.Web;
using System.Text.RegularExpressions;

namespace Sollavo.Util.Web 
{
	public class Email
	{
        /// <summary>
        /// Appended after the body, separated by three line breaks, in the first overload always
        /// and in the third when disclaimer is true.
        /// </summary>
        private const string m_disclaimer =
                "This message is confidential. It must not be read, copied, disclosed or used by any person(s) other than the above-named addressee(s).  Unauthorised use, disclosure or copying is strictly prohibited and may be unlawful.  If you have received this message in error, please contact Northwind Analytics immediately.";

		//dummy constructor				
		private Email()
		{
			//constructor will not be used in static class because all the methods
			//used here are static
		}

		//send email function
		public static bool sendEmail (
																string to, 
																string from, 
																string cc, 
																string bcc, 
																string subject, 
																string text,
																string mailServer)
		{

			// The To, Cc and Bcc values are passed through unchanged; this method does no address
			// check.
			MailMessage msg = new MailMessage();
			msg.To = to;
			msg.From = from;
			msg.Cc = cc;
			msg.Bcc = bcc;
			msg.Subject = subject;
			msg.Body = text + "\n\n\n" + m_disclaimer;

			//send mail through the specfied smtp server
			try
			{
				// SmtpServer is static, so each call sets the server for the whole process just
				// before sending.
				SmtpMail.SmtpServer = mailServer;
				SmtpMail.Send(msg);
				return true;
			} 
			catch ( HttpException )
			{	
				// Only HttpException is turned into false here; any other exception reaches the
				// caller.
				return false;
			} 
		}//sendEmail


        //send email function
        public static bool sendEmail(
                                    string to,
                                    string from,
                                    string cc,
                                    string bcc,
                                    string subject,
                                    string text,
                                    string mailServer,
                                    MailFormat mailFormat,
                                    bool disclaimer
                                    )
        {
            //will not send attachments in this huge frickin old overload function
            ArrayList emailAttachments = new ArrayList();
            
            // The third overload already catches everything, so this catch only guards the call
            // itself.
            try{
            return sendEmail(
                            to,
                            from, 
                            cc, 
                            bcc, 
                            subject,
                            text,
                            mailServer,
                            mailFormat, 
                            disclaimer,
                            emailAttachments);
            }catch (System.Exception){
                return false;
            }
        }//sendEmail
		
        //send email function
        public static bool sendEmail(
                                    string to, 
                                    string from, 
                                    string cc, 
                                    string bcc, 
                                    string subject, 
                                    string text,
                                    string mailServer,
                                    MailFormat mailFormat,
                                    bool disclaimer,
                                    ArrayList attachments)
        {
            MailMessage msg = null;
            MailAttachment attachment = null;

            try{

                msg = new MailMessage();
                msg.To = to;
                msg.From = from;
                msg.Cc = cc;
                msg.Bcc = bcc;
                msg.Subject = subject;
                msg.BodyFormat = mailFormat;
                msg.Body = text; 
                
                // For HTML bodies the notice is set off with br tags, because plain line breaks
                // would not show.
                if (disclaimer)
                {
                    if (mailFormat == MailFormat.Html)
                    {
	                    msg.Body += "<br><br><br>" + m_disclaimer;
                    }
                    else
                    {
	                    msg.Body += "\n\n\n" + m_disclaimer;
                    }
                }


                if(attachments != null && attachments.Count > 0){

                    // Each entry must be a string file path; MailAttachment is created from that
                    // path, and any failure is caught below and returns false.
                    foreach (string fileName in attachments)
                    {
                        attachment = new MailAttachment(fileName);
                        msg.Attachments.Add(attachment);
                    }
                }

                SmtpMail.SmtpServer = mailServer;
                SmtpMail.Send(msg);
                return true;

            }catch (System.Exception e){
				// Failures are written only to the console, and the caller sees just false.
				System.Console.WriteLine("Email Error: " + e.Message + ": " + e.StackTrace);

                return false;
            }finally{
                msg        = null;
                attachment = null;
            }
        }//sendEmail


        /// <summary>
        /// Accepts a local part of letters, digits, underscore, hyphen and dot, then either a
        /// bracketed dotted-number host or dotted labels. The address must end in 2 to 4 letters or
        /// 1 to 3 digits, with an optional closing bracket. A null input makes IsMatch throw
        /// ArgumentNullException.
        /// </summary>
        public static bool isEmailSyntaxValid(string inputEmail)
        {
            //AFV8.0 is going to to not accept emails that do not meeting the rules below
            //Addresses shorter than 6 characters, don't have an @ symbol, or don't have .
            //after the @ symbol
            Regex regex02 = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))" +
                  @"([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

			return regex02.IsMatch(inputEmail);
       
        }//isEmailSyntaxValid
        
	}//eoc
}
