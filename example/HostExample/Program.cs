// The host example: it does what Outlook and Add-in Express do for the add-in and no more, on the stand-ins
// (stubs/Office's in-memory Outlook, stubs/AddinExpress's host side). It creates the module, raises its startup
// events, activates the explorer with a selected mail, opens the reply-with-template menu, clicks a template and
// shuts the add-in down, printing what it sees. Everything else (registrations, database, licence check, UI) is
// the add-in's own work; where that stops, the example prints the exception and goes on as a host would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using HarmonyLib;
using Microsoft.Office.Interop.Outlook.InMemory;
using rad.ReplyAssistant.Core;
using zalnomex.ReplyAssistant.Addin;

namespace HostExample
{
    internal static class Program
    {
        /// <summary>The id under which the module's ribbon names its reply-with-template menu (Outlook calls back by id).</summary>
        private const string ReplyWithTemplateMenuId = "adxRibbonMenu_cefe22134d3d40efabd6fd17df710c09";

        private static int Main()
        {
            PatchReleaseComObject();

            // The add-in keeps its database (Data.sdf) in the data folder; the example gives it a fresh one.
            RadPaths.CommonApplicationDataFolder = Path.Combine(Path.GetTempPath(), "ReplyAssistantHostExample-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(RadPaths.CommonApplicationDataFolder);
            Console.WriteLine("Data folder: " + RadPaths.CommonApplicationDataFolder);

            // Outlook with a German UI and a few mails in the inbox, a German and an English one among them.
            var outlook = new InMemoryApplication("Eva Example", "eva@example.com") { UILanguageID = 1031 };
            var german = outlook.Receive("Max Mustermann", "max@mustermann.de", "Anfrage Angebot",
                "Sehr geehrte Frau Example,\r\nbitte senden Sie mir ein Angebot für zehn Stück.\r\nMit freundlichen Grüßen\r\nMax Mustermann");
            outlook.Receive("John Smith", "john@smith.com", "Question about your offer",
                "<html><body><p>Dear Eva,</p><p>could you please send me the price list?</p><p>Kind regards,<br>John Smith</p></body></html>", html: true);
            outlook.Receive("Erika Musterfrau", "erika@musterfrau.de", "Termin", "Hallo Eva,\r\npasst dir Dienstag um 10 Uhr?\r\nGruß, Erika");
            Console.WriteLine("Inbox: " + string.Join(" | ", outlook.Inbox.Contents.Cast<InMemoryMailItem>().Select(m => m.SenderName + ": " + m.Subject)));

            // Add-in Express creates the module and hands it the host's Application and version.
            AddinModule module = null;
            if (!Step("create AddinModule", () => module = new AddinModule()))
            {
                return 1;
            }
            module.HostApplication = outlook;
            module.HostMajorVersion = 16;
            // An observer only: it prints what reaches the module's error event and leaves the handling to the add-in.
            module.OnError += e => Console.WriteLine("  OnError: " + e.ADXError);

            Step("AddinInitialize", module.RaiseAddinInitialize);
            Step("AddinStartupComplete", module.RaiseAddinStartupComplete);
            PrintExplorerRibbon(module);

            // The user selects the German mail in the active explorer.
            var explorer = (InMemoryExplorer)outlook.ActiveExplorer();
            explorer.Select(german);
            var appEvents = Components<ADXOutlookAppEvents>(module).Single();
            Step("ExplorerActivate", () => appEvents.RaiseExplorerActivate(explorer));
            Step("ExplorerSelectionChange", () => appEvents.RaiseExplorerSelectionChange(explorer));
            PrintExplorerRibbon(module);

            var replyMenu = Components<ADXRibbonMenu>(module).Single(m => m.Id == ReplyWithTemplateMenuId);
            Step("open the reply-with-template menu", () =>
                Console.WriteLine(replyMenu.PerformCreate() ? "  opened" : "  not opened: the menu is disabled or hidden"));
            Console.WriteLine("  menu items: " + replyMenu.Controls.Count);
            PrintControls(replyMenu.Controls, "    ");

            var template = Buttons(replyMenu.Controls).FirstOrDefault();
            if (template == null)
            {
                Console.WriteLine("No template in the menu to click.");
            }
            else
            {
                var before = outlook.Inspectors.ToList();
                Step("click template '" + template.Caption + "'", () =>
                    Console.WriteLine(template.PerformClick(explorer) ? "  clicked" : "  not clicked: the button is disabled or hidden"));
                var opened = outlook.Inspectors.Except(before).Select(i => i.CurrentItem).ToList();
                if (explorer.ActiveInlineResponse != null)
                {
                    opened.Add(explorer.ActiveInlineResponse);
                }
                Console.WriteLine("  new mails opened: " + opened.Count);
                foreach (InMemoryMailItem reply in opened)
                {
                    Console.WriteLine("  To:      " + string.Join("; ", reply.Recipients.Items.Select(r => r.ToString())));
                    Console.WriteLine("  Subject: " + reply.Subject);
                    Console.WriteLine("  Body:    " + (reply.Body ?? "").Replace("\r\n", "\r\n           "));
                }
            }

            Step("AddinBeginShutdown", module.RaiseAddinBeginShutdown);
            return 0;
        }

        /// <summary>Runs one host step and prints any exception that comes back with its stack.</summary>
        private static bool Step(string name, Action action)
        {
            Console.WriteLine("== " + name);
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("  failed: " + ex);
                return false;
            }
        }

        private static IEnumerable<T> Components<T>(AddinModule module)
        {
            return module.GetContainer().Components.OfType<T>();
        }

        /// <summary>The add-in's controls on Outlook's explorer ribbon, as the ribbon shows them.</summary>
        private static void PrintExplorerRibbon(AddinModule module)
        {
            foreach (var tab in Components<ADXRibbonTab>(module).Where(t => t.Ribbons.HasFlag(ADXRibbons.msrOutlookExplorer)))
            {
                Console.WriteLine("  ribbon tab " + (tab.IdMso ?? tab.Caption) + ":");
                foreach (var group in tab.Controls.OfType<ADXRibbonGroup>())
                {
                    Console.WriteLine("    group '" + group.Caption + "'");
                    PrintControls(group.Controls, "      ");
                }
            }
        }

        private static void PrintControls(IEnumerable<ADXRibbonCustomControl> controls, string indent)
        {
            foreach (var control in controls)
            {
                Console.WriteLine(indent + control.GetType().Name + " '" + control.Caption + "' enabled=" + control.Enabled + (control.Visible ? "" : " hidden"));
                if (control is ADXRibbonMenu menu && !menu.Dynamic)
                {
                    PrintControls(menu.Controls, indent + "  ");
                }
            }
        }

        /// <summary>The buttons of a menu, those in its submenus included, in menu order.</summary>
        private static IEnumerable<ADXRibbonButton> Buttons(IEnumerable<ADXRibbonCustomControl> controls)
        {
            foreach (var control in controls)
            {
                if (control is ADXRibbonButton button)
                {
                    yield return button;
                }
                else if (control is ADXRibbonMenu menu)
                {
                    foreach (var inner in Buttons(menu.Controls))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// The in-memory Outlook objects are plain .NET objects, and Mono's Marshal.ReleaseComObject throws
        /// ArgumentException for anything that is not a COM object, while the add-in releases every Outlook object
        /// it is handed. The example lets the call answer 0 (no references left) for non-COM objects; real COM
        /// objects still go to Mono's own method. Only the example patches this, never the project.
        /// </summary>
        private static void PatchReleaseComObject()
        {
            new Harmony("HostExample").Patch(
                AccessTools.Method(typeof(Marshal), nameof(Marshal.ReleaseComObject)),
                prefix: new HarmonyMethod(typeof(Program), nameof(ReleaseComObjectPrefix)));
        }

        private static bool ReleaseComObjectPrefix(object __0, ref int __result)
        {
            if (__0 != null && !Marshal.IsComObject(__0))
            {
                __result = 0;
                return false;
            }
            return true;
        }
    }
}
