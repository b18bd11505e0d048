/*
 * Holds the SmtpClient that SendMail sends through; callers configure it in place.
 */
using System.Net.Mail;

namespace ExtendedDataTableLibrary.Properties
{
	public class MailProperties
	{
		private SmtpClient _SmtpClient = new SmtpClient();

		public SmtpClient SmtpClient
		{
			get { return _SmtpClient; }
		}
	}
}
