// Simulated stand-in for the MCB board's driver library (namespace CMIS): the types MainWindow uses,
// written from MainWindow's calls only. A real rig uses the vendor's library instead.
namespace CMIS
{
    /// <summary>
    /// Module form factor of a board; MainWindow casts the device type combo's index to it
    /// </summary>
    public enum DEVICETYPE { OSFP = 0, QDD = 1 }

    /// <summary>
    /// I2C bus clock of the board
    /// </summary>
    public enum I2CRate { I2C_100K, I2C_400K, I2C_1M }

    /// <summary>
    /// Bit positions within a register byte
    /// </summary>
    public enum BITS { BIT0, BIT1, BIT2, BIT3, BIT4, BIT5, BIT6, BIT7 }

    /// <summary>
    /// Firmware information returned by a ping
    /// </summary>
    public class FWInfo
    {
        /// <summary>
        /// Board firmware revision
        /// </summary>
        public int FWRev;
    }

    /// <summary>
    /// Board enumeration
    /// </summary>
    public static class CMISAPIWrapper
    {
        /// <summary>
        /// Number of simulated boards of each device type
        /// </summary>
        internal const int BoardsPerType = 2;

        /// <summary>
        /// Fills ids with the instance ids of the boards of a type and returns their number
        /// </summary>
        public static int EnumerateDevices(DEVICETYPE type, ushort[] ids)
        {
            for (ushort i = 0; i < BoardsPerType; i++)
            {
                ids[i] = i;
            }
            return BoardsPerType;
        }
    }
}
