/*
 * Builds the About dialog's data for binding: product details read from AtomAssemblyInfo, live
 * readings of the current process's memory, GDI objects, USER objects and handles, and the
 * open-source component list. Commands open a mail link or a URL. Each getter computes its value
 * afresh on every read, so the figures reflect the moment the view reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Atom.Core;

namespace Atom.Mvp.Wpf.Views
{
    public class PresenterAbout : PresenterBaseWpf<Interfaces.IViewAbout>
    {

        /// <summary>
        /// Win32 GetGuiResources: flag 0 counts GDI objects and flag 1 counts USER objects held by
        /// the given process.
        /// </summary>
        [DllImport("User32", EntryPoint = "GetGuiResources")]
        private static extern int GetGuiResources(nint hProcess, int uiFlags);

        public PresenterAbout(Interfaces.IViewAbout viewMain)
            : base(viewMain)
        { }

        private static int GetGuiResourcesGdiCount()
        {
            return GetGuiResources(Process.GetCurrentProcess().Handle, 0);
        }

        private static int GetGuiResourcesUserCount()
        {
            return GetGuiResources(Process.GetCurrentProcess().Handle, 1);
        }

        public string ProductName
        {
            get
            {
                return AtomAssemblyInfo.AssemblyProduct;
            }
        }

        public string Version
        {
            get
            {
                return "Version " + AtomAssemblyInfo.AssemblyVersion;
            }
        }

        public string Copyright
        {
            get
            {
                return AtomAssemblyInfo.AssemblyCopyright;
            }
        }

        public string Compagny
        {
            get
            {
                return AtomAssemblyInfo.AssemblyCompany;
            }
        }

        public string Description
        {
            get
            {
                return AtomAssemblyInfo.AssemblyDescription;
            }
        }

        /// <summary>
        /// Working set in MiB with at most one decimal in the current culture, e.g. 52953088 bytes
        /// gives 50.5 and "50.5Mo".
        /// </summary>
        public string ProcessMemory => (Process.GetCurrentProcess().WorkingSet64/1024d/1024d).ToString("#.#") + "Mo";
        public string ProcessGdiObject => GetGuiResourcesGdiCount().ToString();
        public string ProcessUserObject => GetGuiResourcesUserCount().ToString();
        public string ProcessHandles => Process.GetCurrentProcess().HandleCount.ToString();

        public IEnumerable<OpenSourceItem> OpenSourceList
        {
            get
            {
                // A new list is built on each read, so changes to the source list show up on the
                // next binding refresh.
                var items = new List<OpenSourceItem>();
                if (AppOpenSourceList.Instance.OpenSourceList != null)
                {
                    foreach (var openSourceItem in AppOpenSourceList.Instance.OpenSourceList)
                    {
                        var strings = openSourceItem.Split('#');
                        // Entries must split on '#' into exactly five fields; "a#b#c#d" gives four
                        // fields and is skipped without notice.
                        if ((!EnumerableTools.IsNullOrEmpty(strings)) && (strings.Length == 5))
                        {
                            items.Add(new OpenSourceItem(strings[0], strings[1], strings[2], strings[3], strings[4]));
                        }
                    }
                }

                return items;
            }
        }

        public ICommand CmdSendEmail
        {
            get
            {
                // A new command is created on each read, and any exception from opening the link
                // is caught so nothing reaches the user.
                return new RelayCommand(args =>
                {
                    try
                    {
                        UrlHelpers.OpenUrl("mailto:support@vendor.example");
                    }
                    catch (Exception )
                    {
                    }
                });
            }
        }

        public ICommand OpenLink
        {
            get
            {
                return
                    new RelayCommand(args =>
                     {
                         try
                         {
                             // The command parameter's text is used as the URL; a null parameter
                             // does nothing.
                             if (args != null)
                             {
                                 UrlHelpers.OpenUrl(args.ToString());
                             }
                         }
                         catch (Exception)
                         {
                         }
                     });
            }
        }
    }
}
