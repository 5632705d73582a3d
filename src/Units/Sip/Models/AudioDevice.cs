/*
 * Holds the state of one audio device: names, whether it captures or plays back, whether it is the
 * default, its mute flag and its volume.
 */
namespace welbeTra.Core.Units.Sip.Models
{
    public class AudioDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string InterfaceName { get; set; }
        public bool IsMuted { get; set; }
        public bool IsCaptureDevice { get; set; }
        public bool IsPlayBackDevice { get; set; }
        public bool IsDefaultDevice { get; set; }
        public double Volume { get; set; }
    }
}
