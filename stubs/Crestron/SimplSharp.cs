// Stand-in for the Crestron processor SDK (Crestron.SimplSharp): only the members the driver
// calls, running on this machine instead of a processor.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Crestron.SimplSharp
{
    public class CTimer : IDisposable
    {
        private readonly Timer _timer;

        public CTimer(Action<object> callback, object state, long dueTime, long repeatPeriod)
        {
            _timer = new Timer(delegate(object timerState) { callback(timerState); }, state, dueTime, repeatPeriod);
        }

        public void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }

    public static class ErrorLog
    {
        public static void Notice(string message)
        {
            Console.WriteLine(message);
        }
    }

    public static class CrestronConsole
    {
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }
    }

    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET
        {
            GET_MAC_ADDRESS
        }

        /// <summary>
        /// The processor answers for its own adapter; here the first running, non-loopback
        /// interface of this machine stands in for it.
        /// </summary>
        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short adapterId)
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(
                candidate => candidate.OperationalStatus == OperationalStatus.Up &&
                             candidate.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return adapter == null ? "" : adapter.GetPhysicalAddress().ToString();
        }
    }
}
