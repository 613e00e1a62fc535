/*
 * Runs the add-in outside Outlook from start to finish. It registers the module and prints the
 * registry values that were written, then connects the module to a new Application and sends one
 * mail per command-line argument, printing each mail's subject and BCC names. Last, it shuts the
 * module down, unregisters it and reports whether the registry key is still there.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace BCCtoGroup.Example
{
    public static class Program
    {
        private const string KeyName = @"Software\Microsoft\Office\Outlook\Addins\BCCtoGroup.AddinModule";

        public static void Main(string[] args)
        {
            AddinModule.AddinRegister(typeof(AddinModule));
            // OpenSubKey returns null if registration did not create this key, and the GetValue
            // calls below would then throw.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                Console.WriteLine("Registered: FriendlyName=" + key.GetValue("FriendlyName") + ", LoadBehavior=" + key.GetValue("LoadBehavior"));
            }

            Application application = new Application();
            AddinModule module = new AddinModule();
            // OnConnection must run before any Send, because it hooks the module's ItemSend
            // handlers onto this Application.
            module.OnConnection(application);
            module.OnStartupComplete();

            foreach (string arg in args)
            {
                // For example, "Sales Team|Weekly update|17" sends as a distribution list whose
                // display-type property is 17, and "Ann Lee|Lunch?" sends as a plain entry; an
                // argument with no '|' makes parts[1] throw.
                string[] parts = arg.Split('|');
                AddressEntry sender = new AddressEntry { Name = parts[0] };
                if (parts.Length > 2)
                {
                    ExchangeDistributionList group = new ExchangeDistributionList { Name = parts[0] };
                    group.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x39050003", int.Parse(parts[2]));
                    sender = group;
                }
                MailItem mail = new MailItem { Sender = sender, Subject = parts[1] };
                application.Send(mail);
                // The mail starts with no recipients, so every BCC listed here was added by a send
                // handler.
                Console.WriteLine("Sent from " + parts[0] + ": \"" + mail.Subject + "\", BCC: "
                    + string.Join(", ", mail.Recipients.Where(r => r.Type == (int)OlMailRecipientType.olBCC).Select(r => r.Name)));
            }

            module.OnBeginShutdown();
            AddinModule.AddinUnregister(typeof(AddinModule));
            Console.WriteLine("Unregistered: key " + (Registry.CurrentUser.OpenSubKey(KeyName) == null ? "gone" : "still there"));
        }
    }
}
