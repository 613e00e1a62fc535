// Plain stand-in for Outlook itself (Microsoft.Office.Interop.Outlook), which can't run here:
// plain classes under Outlook's names, with only the members BCCtoGroup and its host's part call.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlMailRecipientType { olOriginator, olTo, olCC, olBCC }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item);

    public interface _Application
    {
    }

    public class Application : _Application
    {
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        public void Send(MailItem item)
        {
            if (ItemSend != null)
                ItemSend(item);
        }
    }

    public class MailItem
    {
        public string Subject { get; set; } = "";
        public AddressEntry Sender { get; set; }
        public Recipients Recipients { get; } = new Recipients();
    }

    public class AddressEntry
    {
        public string Name { get; set; }

        public ExchangeDistributionList GetExchangeDistributionList()
        {
            return this as ExchangeDistributionList;
        }
    }

    public class ExchangeDistributionList : AddressEntry
    {
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
    }

    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object GetProperty(string SchemaName)
        {
            object value;
            // A property that was never set throws ArgumentException here; Outlook throws a
            // COMException instead.
            if (!values.TryGetValue(SchemaName, out value))
                throw new ArgumentException("Property not found: " + SchemaName);
            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            values[SchemaName] = Value;
        }
    }

    public class Recipients : List<Recipient>
    {
        public Recipient Add(string Name)
        {
            Recipient recipient = new Recipient { Name = Name };
            base.Add(recipient);
            return recipient;
        }
    }

    public class Recipient
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }

        /// <summary>
        /// This stub's Resolve always succeeds and marks the recipient resolved, unlike Outlook,
        /// where Resolve checks the name against the address book and returns whether it succeeded.
        /// </summary>
        public void Resolve()
        {
            Resolved = true;
        }
    }
}
