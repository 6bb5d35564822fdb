// Does the host's part for the driver: arguments are the licence key, Pushover user key, Pushover
// application token, title and message, each "" when left out.
using System.Threading;
using ExtensionDevice_SOLVADOR_Alerts;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string[] values = new string[5];
            for (int index = 0; index < values.Length; index++)
                values[index] = index < args.Length ? args[index] : "";

            var driver = new SolvadorAlertsDriver();
            driver.Initialize();
            driver.DeviceProtocol.SetUserAttribute("LicenseKey", values[0]);
            driver.DeviceProtocol.SetUserAttribute("PushoverUserKey", values[1]);
            driver.DeviceProtocol.SetUserAttribute("PushoverApplicationToken", values[2]);
            driver.Connect();
            // The driver's one-second timer runs the licence check.
            Thread.Sleep(3000);
            driver.RunCommand("sendTest", new string[0]);
            driver.SendNotification(values[3], values[4]);
            Thread.Sleep(1000);
            driver.Disconnect();
            driver.Dispose();
        }
    }
}
