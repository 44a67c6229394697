/*
 * Runs the plug-in the way its host would, from the command line. It reads the host's state from a
 * JSON file into a StandInHost and composes the plug-in's assembly with that host as every
 * service. Given a second and third argument, it dismisses or re-enables one alert by ID. It then
 * prints each alert's check result and the list that the settings part returns.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;
using WebMon.StandIn;

namespace WebMon.StartUpTaskAlerter.Example
{
    /// <summary>
    /// Does the host's part: loads the host's state, composes the plug-in, dismisses or enables an
    /// alert if asked, then prints every alert and the alert list.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Accepts exactly one argument, or three where the second is "dismiss" or "enable";
            // "state.json dismiss 3" passes, while "state.json remove 3" or any two arguments
            // return exit code 2.
            if (args.Length != 1 && !(args.Length == 3 && (args[1] == "dismiss" || args[1] == "enable")))
            {
                Console.Error.WriteLine("usage: <host-state.json> [dismiss ID | enable ID]");
                return 2;
            }

            JsonSerializerOptions options = new JsonSerializerOptions();
            // Lets the JSON name enum values, for example "DatabaseType": "Embedded", instead of
            // giving their numbers.
            options.Converters.Add(new JsonStringEnumConverter());
            // Properties absent from the JSON keep their defaults: empty lists, false, and each
            // enum's first member.
            StandInHost host = JsonSerializer.Deserialize<StandInHost>(File.ReadAllText(args[0]), options);
            if (host.ApplicationPath == null)
            {
                // The settings part gets this path back through GetApplicationInfo.
                host.ApplicationPath = AppContext.BaseDirectory;
            }

            // The container is disposed at the end of the block, so every part taken from it is
            // used only inside.
            using (CompositionContainer container = host.Compose(new AssemblyCatalog(typeof(StartUpTaskAlertSettings).Assembly)))
            {
                IStartUpTaskAlertSettings settings = container.GetExportedValue<IStartUpTaskAlertSettings>();
                // The change comes before the printing, so the printed list already shows it.
                if (args.Length == 3 && args[1] == "dismiss")
                {
                    settings.DisableStartupTaskAlert(args[2]);
                }
                else if (args.Length == 3)
                {
                    settings.EnableStartupTaskAlert(args[2]);
                }

                Console.WriteLine("Alerts:");
                // IDs sort as strings, so "10" would come before "2".
                foreach (IAutomaticStartUpTaskAlert alert in container.GetExportedValues<IAutomaticStartUpTaskAlert>().OrderBy(alert => alert.ID))
                {
                    string state;
                    try
                    {
                        state = (alert.CheckIfActive() ? "active" : "inactive") + ", permanent when inactive: " + alert.IsInactiveStatePermanent;
                    }
                    catch (Exception e)
                    {
                        // A failing host service shows up as its exception message on that alert's
                        // line, and the listing goes on.
                        state = e.Message;
                    }
                    Console.WriteLine("  {0} {1}: {2}", alert.ID, alert.GetType().Name, state);
                }

                Console.WriteLine("Alert list (not dismissed):");
                foreach (TaskAlert taskAlert in settings.GetStartUpTaskAlertList())
                {
                    Console.WriteLine("  {0} {1}", taskAlert.id, taskAlert.alertName);
                }
            }
            return 0;
        }
    }
}
