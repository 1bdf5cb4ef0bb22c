// Stand-in for the GPU reading layer that the help desk's system information asks for the
// Nvidia video BIOS and memory (Tab_SystemInfo.GetVBiosVersionAndTotalMemory). Reading a GPU is
// device work that is not rebuilt here: this stand-in finds no hardware, as on a machine without
// that GPU, so the report falls back to what WMI gives.
namespace Monitor.Hardware
{
    public enum HardwareType
    {
        GpuNvidia,
    }

    public interface IHardware
    {
        HardwareType HardwareType { get; }

        /// <summary>
        /// "vbios,memory".
        /// </summary>
        string GetReport();
    }

    public class Computer
    {
        public bool GPUEnabled { get; set; }

        public IHardware[] Hardware { get; private set; } = new IHardware[0];

        public void Open()
        {
            Hardware = new IHardware[0];
        }

        public void Close()
        {
            Hardware = new IHardware[0];
        }
    }
}
