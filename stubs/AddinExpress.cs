// Stand-in for Add-in Express (AddinExpress.MSO), a commercial framework not served here:
// only the members BCCtoGroup and its host's part call.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp { ohaOutlook }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public object Item { get; private set; }

        public ADXOlItemSendEventArgs(object item)
        {
            Item = item;
        }
    }

    public class ADXAddinModule : Component
    {
        public static ADXAddinModule CurrentInstance { get; private set; }
        public object HostApplication { get; private set; }
        public string AddinName { get; set; }
        public string Description { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        private static string KeyName(Type t)
        {
            return @"Software\Microsoft\Office\Outlook\Addins\" + Marshal.GenerateProgIdForType(t);
        }

        public static void ADXRegister(Type t)
        {
            using (ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t))
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName(t)))
            {
                key.SetValue("FriendlyName", module.AddinName);
                key.SetValue("Description", module.Description);
                key.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyName(t), false);
        }

        public void OnConnection(object application)
        {
            HostApplication = application;
            foreach (IComponent component in GetContainer().Components)
            {
                ADXOutlookAppEvents events = component as ADXOutlookAppEvents;
                if (events != null)
                {
                    ((Outlook.Application)application).ItemSend += events.OnItemSend;
                }
            }
        }

        public void OnStartupComplete()
        {
            if (AddinStartupComplete != null)
                AddinStartupComplete(this, EventArgs.Empty);
        }

        public void OnBeginShutdown()
        {
            if (AddinBeginShutdown != null)
                AddinBeginShutdown(this, EventArgs.Empty);
            UninstallControls();
            Dispose();
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public event ADXOlItemSend_EventHandler ItemSend;

        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        internal void OnItemSend(object item)
        {
            try
            {
                if (ItemSend != null)
                    ItemSend(this, new ADXOlItemSendEventArgs(item));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Add-in error: " + e.Message.Replace(Environment.NewLine, " "));
            }
        }
    }
}
