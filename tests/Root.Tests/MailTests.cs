/*
 * Checks pcMail end to end by reading back the raw messages the local test server stores. One test
 * looks for the headers and parts that the sender name, copy, HTML format, high priority and two
 * attachments produce; the other checks that addresses without an @ are refused and that no
 * message arrives.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Root.Tests
{
    // The test command starts an SMTP server on 127.0.0.1:25 that keeps each message it receives
    // as a file in the Maildir named by ROOT_TEST_MAILDIR. Mail goes to 127.0.0.1 only.
    public class MailTests
    {
        private readonly string maildir = Environment.GetEnvironmentVariable("ROOT_TEST_MAILDIR");

        private string[] Received()
        {
            string received = Path.Combine(maildir, "new");
            // Maildir keeps delivered messages in its new subfolder; before the first delivery it
            // may not exist, which counts as no messages.
            return Directory.Exists(received) ? Directory.GetFiles(received).Select(File.ReadAllText).ToArray() : new string[0];
        }

        [Fact]
        public void MailIsSentWithCopiesAttachmentsFormatAndPriority()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "report.txt"), "report body");
            File.WriteAllText(Path.Combine(folder, "data.csv"), "a,b");
            // A random subject lets the test pick its own message out of a Maildir that can hold
            // mail from other tests and runs.
            string subject = "Root test " + Guid.NewGuid().ToString("N");

            pcMail mail = new pcMail("127.0.0.1", "sender@example.test", "Root Tests");
            mail.CC = "copy@example.test";
            mail.Format = pcMail.mailFormat.Html;
            mail.Priority = pcMail.mailPriority.High;
            mail.AddAttachFile(Path.Combine(folder, "report.txt"));
            mail.AddAttachFile(Path.Combine(folder, "data.csv"));
            mail.SendSmtpMail("reader@example.test", subject, "<b>Hello</b>");
            Directory.Delete(folder, true);

            string message = Received().Single(m => m.Contains(subject));
            Assert.Contains("From: \"Root Tests\" <sender@example.test>", message);
            // Both the To and the CC address must appear among the recipients, in that order.
            Assert.Contains("X-RcptTo: reader@example.test, copy@example.test", message);
            Assert.Contains("Importance: high", message);
            Assert.Contains("Content-Type: text/html; charset=\"utf-8\"", message);
            Assert.Contains("<b>Hello</b>", message);
            Assert.Contains("filename=\"report.txt\"", message);
            Assert.Contains("filename=\"data.csv\"", message);
        }

        [Fact]
        public void AddressWithoutAtIsRefusedBeforeSending()
        {
            int before = Received().Length;
            pcMail mail = new pcMail("127.0.0.1");
            // In each call exactly one address lacks an @: nobody in the four-argument call,
            // no-at-sign as the sender in the five-argument call.
            Assert.Throws<RootException>(() => mail.SendSmtpMail("sender@example.test", "nobody", "Refused", "body"));
            Assert.Throws<RootException>(() => mail.SendSmtpMail("no-at-sign", "Root", "reader@example.test", "Refused", "body"));
            // An unchanged count shows that neither refused call delivered a message to the
            // server.
            Assert.Equal(before, Received().Length);
        }
    }
}
