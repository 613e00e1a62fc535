/*
 * Tests the add-in module by sending mails through a new Application, whose ItemSend event the
 * module hooks in OnConnection, and then checking each mail's subject and recipients. A sender
 * that is a distribution list with display type 17 should get a DEMO subject prefix and one
 * resolved BCC to that list. Any other sender should leave the mail as it was. A last test checks
 * that registration writes the HKCU add-in key and that unregistration removes it.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;

namespace BCCtoGroup.Tests
{
    public class AddinModuleTests
    {
        /// <summary>
        /// A new Application and module on each call means handlers hooked for an earlier send
        /// cannot fire again on this mail.
        /// </summary>
        private static MailItem Send(AddressEntry sender, string subject)
        {
            Application application = new Application();
            new AddinModule().OnConnection(application);
            MailItem mail = new MailItem { Sender = sender, Subject = subject };
            application.Send(mail);
            return mail;
        }

        private static ExchangeDistributionList Group(string name, object displayType)
        {
            ExchangeDistributionList group = new ExchangeDistributionList { Name = name };
            // With a null displayType the property stays unset, so GetProperty throws
            // ArgumentException; an exception from a send handler is caught and written to
            // Console.Error.
            if (displayType != null)
                group.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x39050003", displayType);
            return group;
        }

        [Fact]
        public void OutlookLoadsAndUnloadsTheModule()
        {
            Application application = new Application();
            AddinModule module = new AddinModule();
            module.OnConnection(application);
            module.OnStartupComplete();
            // The base constructor sets CurrentInstance, so this holds only while no other module
            // has been created since.
            Assert.Same(module, AddinModule.CurrentInstance);
            Assert.Same(application, module.OutlookApp);
            module.OnBeginShutdown();
        }

        [Fact]
        public void MailSentAsGroupIsTaggedOnceAndCopiedToTheGroup()
        {
            StringWriter errors = new StringWriter();
            // Redirects standard error so that any handler exception caught during a send makes
            // the last assertion fail.
            Console.SetError(errors);
            // The subject "  Weekly update " is expected to be trimmed and then prefixed, which
            // gives "(BCCtoGroup DEMO) Weekly update".
            MailItem mail = Send(Group("Sales Team", 17), "  Weekly update ");
            Assert.Equal("(BCCtoGroup DEMO) Weekly update", mail.Subject);
            Recipient bcc = Assert.Single(mail.Recipients);
            Assert.Equal("Sales Team", bcc.Name);
            Assert.Equal((int)OlMailRecipientType.olBCC, bcc.Type);
            Assert.True(bcc.Resolved);
            // A subject that already contains the prefix stays as it is, so a reply is not tagged
            // twice.
            Assert.Equal("Re: (BCCtoGroup DEMO) x", Send(Group("Sales Team", 17), "Re: (BCCtoGroup DEMO) x").Subject);
            // A null subject must not stop the BCC to the group from being added.
            Assert.Equal("Sales Team", Assert.Single(Send(Group("Sales Team", 17), null).Recipients).Name);
            Assert.Equal("", errors.ToString());
        }

        [Fact]
        public void MailNotSentAsGroupIsLeftAsItIs()
        {
            // Covers a plain entry, a list with a different display type, a list without the
            // property, and no sender at all.
            AddressEntry[] senders = { new AddressEntry { Name = "Ann Lee" }, Group("All Staff", 1), Group("Old List", null), null };
            foreach (AddressEntry sender in senders)
            {
                MailItem mail = Send(sender, " Lunch? ");
                Assert.Equal(" Lunch? ", mail.Subject);
                Assert.Empty(mail.Recipients);
            }
        }

        [Fact]
        public void RegisterWritesTheOutlookAddinKeyAndUnregisterDeletesIt()
        {
            // The last part of the key is the ProgID from Marshal.GenerateProgIdForType, which is
            // the full type name when the type has no ProgId attribute.
            string keyName = @"Software\Microsoft\Office\Outlook\Addins\BCCtoGroup.AddinModule";
            AddinModule.AddinRegister(typeof(AddinModule));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
            {
                Assert.Equal("BCCtoGroup (DEMO)", key.GetValue("FriendlyName"));
                Assert.Equal("The add-in copies emails sent as an Office 365 group to this group. DEMO version.", key.GetValue("Description"));
                // SetValue stores the int 3 as a DWORD, and GetValue reads it back as a boxed int,
                // so the two compare equal.
                Assert.Equal(3, key.GetValue("LoadBehavior"));
            }
            AddinModule.AddinUnregister(typeof(AddinModule));
            Assert.Null(Registry.CurrentUser.OpenSubKey(keyName));
        }
    }
}
