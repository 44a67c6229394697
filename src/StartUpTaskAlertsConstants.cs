/*
 * Relative file path joined onto the application path to locate the alert list.
 */
namespace WebMon.StartUpTaskAlerter
{
    public class StartUpTaskAlertsConstants
    {
        public const string StartUpTaskAlertsXmlFile = "Data/startuptasksalerts.xml";
    }
}
