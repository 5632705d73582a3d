// Stands in for the platform's serial-port listing (not the real platform service): it reads the
// serial device nodes under /dev and offers the usual line speeds.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Fr.Services.Abstractions;

namespace welbeTra.Devices
{
    /// <summary>
    /// Lists the machine's serial ports (/dev/ttyS*, /dev/ttyUSB*, /dev/ttyACM*).
    /// </summary>
    public class ComPortStandIn : IComPortService
    {
        private static readonly string[] Patterns = { "ttyS*", "ttyUSB*", "ttyACM*" };

        /// <summary>
        /// Id is the device path, Name its file name; an empty list when /dev is absent.
        /// </summary>
        public List<ComPort> GetComPorts()
        {
            if (!Directory.Exists("/dev"))
                return new List<ComPort>();

            return Patterns.SelectMany(p => Directory.GetFiles("/dev", p))
                .OrderBy(p => p.Length).ThenBy(p => p)
                .Select(p => new ComPort { Id = p, Name = Path.GetFileName(p) })
                .ToList();
        }

        public List<int> GetComPortsSpeed()
        {
            return new List<int> { 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        }
    }
}
