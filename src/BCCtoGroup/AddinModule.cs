using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using AddinExpress.MSO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BCCtoGroup
{
    /// <summary>
    /// The example and the tests open the Outlook Addins registry key under this ProgId, so
    /// renaming it breaks both.
    /// </summary>
    [ProgIdAttribute("BCCtoGroup.AddinModule"),
    GuidAttribute("07B138C9-A695-45C5-A228-2A8A662F3E0E")]
    public class AddinModule : ADXAddinModule
    {
        // Tag text inserted in the subject for demo version
        private const string DemoTag = "(BCCtoGroup DEMO)";

        // MAPI property for group display type
        private const string PidTagDisplayTypeEx = "http://schemas.microsoft.com/mapi/proptag/0x39050003";

        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        private IContainer components;
        private ADXOutlookAppEvents adxOutlookAppEvents1;

        public AddinModule()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates an empty container if InitializeComponent has not yet set one, so callers never
        /// get null.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
                components = new Container();
            return components;
        }

        /// <summary>
        /// Called when the assembly is registered for COM, because of the attribute.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        #endregion

        /// <summary>
        /// Null when the running module is not an AddinModule.
        /// </summary>
        public static AddinModule CurrentInstance
        {
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }

        /// <summary>
        /// Null while no host is set or when the host is not Outlook.
        /// </summary>
        public Microsoft.Office.Interop.Outlook._Application OutlookApp
        {
            get { return this.HostApplication as Microsoft.Office.Interop.Outlook._Application; }
        }

        /// <summary>
        /// Every failure is swallowed, so nothing throws back into the send. The mail then goes out
        /// unchanged, or changed only as far as the handler got.
        /// </summary>
        private void adxOutlookAppEvents1_ItemSend(object sender, ADXOlItemSendEventArgs e)
        {
            try
            {
                if (e.Item is Outlook.MailItem)
                {
                    HandleOutgoingItem(e.Item);
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds the demo tag to the subject, and the sender as a BCC recipient, only when the
        /// sender is an Exchange distribution list whose display type reads 17. Each call that may
        /// throw is wrapped, so a failure leaves its variable null or 0 and skips the steps that
        /// need it.
        /// </summary>
        private void HandleOutgoingItem(object Item)
        {
            Outlook.MailItem mailItem = null;
            Outlook.AddressEntry sender = null;
            Outlook.ExchangeDistributionList groupSender = null;
            Outlook.Recipients recips = null;
            Outlook.Recipient newRecip = null;

            if (Item is Outlook.MailItem)
            {
                try
                {
                    mailItem = Item as Outlook.MailItem;
                }
                catch { }

                if (mailItem != null)
                {
                    // get the sender of the item
                    try
                    {
                        sender = mailItem.Sender;
                    }
                    catch { }

                    if (sender != null)
                    {
                        // check if the sender is a group
                        try
                        {
                            groupSender = sender.GetExchangeDistributionList();
                        }
                        catch { }

                        if (groupSender != null)
                        {
                            Outlook.PropertyAccessor pa = groupSender.PropertyAccessor;
                            // A missing or unreadable property leaves 0, so that sender is treated
                            // as not a group and the mail is left alone.
                            int displayType = 0;

                            try
                            {
                                displayType = (int)pa.GetProperty(PidTagDisplayTypeEx);
                            }
                            catch { }

                            if (displayType == 17)
                            {
                                // A null subject counts as empty. The tag is added only if it
                                // appears nowhere yet, so "  Weekly update " becomes "(BCCtoGroup
                                // DEMO) Weekly update" and a reply with "Re: (BCCtoGroup DEMO) x"
                                // keeps one tag.
                                if (!(mailItem.Subject ?? "").Contains(DemoTag))
                                {
                                    mailItem.Subject = DemoTag + " " + (mailItem.Subject ?? "").Trim();
                                }

                                try
                                {
                                    recips = mailItem.Recipients;
                                }
                                catch { }

                                if (recips != null)
                                {
                                    try
                                    {
                                        // The group is added by its display name and resolved from
                                        // that name. If a later step throws, the recipient added
                                        // here stays in the list.
                                        newRecip = recips.Add(sender.Name);
                                        newRecip.Type = (int)Outlook.OlMailRecipientType.olBCC;
                                        newRecip.Resolve();
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }

            // mailItem is not released because it is the caller's Item. NAR ignores nulls, so
            // objects never obtained are skipped.
            NAR(groupSender);
            NAR(sender);
            NAR(recips);
            NAR(newRecip);
        }

        /// <summary>
        /// Releases until the runtime wrapper's count reaches zero, stopping after at most 51 calls
        /// so a count that never drops cannot loop forever. Null is ignored.
        /// </summary>
        private void NAR(object o)
        {
            if (o != null)
            {
                try
                {
                    int count = 1;
                    int loopCount = 0;

                    while (count > 0)
                    {
                        count = Marshal.ReleaseComObject(o);
                        loopCount++;

                        if (loopCount > 50)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    o = null;
                }
            }
        }

        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            
        }

        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Disposing the container also disposes the event component it holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.adxOutlookAppEvents1 = new ADXOutlookAppEvents(this.components);
            this.adxOutlookAppEvents1.ItemSend += new ADXOlItemSend_EventHandler(this.adxOutlookAppEvents1_ItemSend);
            this.AddinName = "BCCtoGroup (DEMO)";
            this.Description = "The add-in copies emails sent as an Office 365 group to this group. DEMO version.";
            this.SupportedApps = ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinBeginShutdown += new ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
        }
    }
}
