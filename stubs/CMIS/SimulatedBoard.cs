// Simulated stand-in for the MCB board's driver library (namespace CMIS): one simulated board with its
// module's CMIS memory and the board's ports. A real rig uses the vendor's library instead.
using System.Collections.Generic;

namespace CMIS
{
    /// <summary>
    /// A simulated board and the module it holds; shared by every MSAManager of the same type and instance
    /// </summary>
    internal class SimulatedBoard
    {
        #region Private Members
        /// <summary>
        /// The boards made so far, by type and instance
        /// </summary>
        private static readonly Dictionary<int, SimulatedBoard> boards = new Dictionary<int, SimulatedBoard>();

        /// <summary>
        /// Lower memory, addresses 0-127; byte 127 selects the upper page
        /// </summary>
        private readonly byte[] lower = new byte[128];

        /// <summary>
        /// Upper memory, addresses 128-255, of each page written so far
        /// </summary>
        private readonly Dictionary<int, byte[]> pages = new Dictionary<int, byte[]>();
        #endregion

        #region Public Members
        /// <summary>
        /// Port values written by SetPort, by port
        /// </summary>
        public readonly Dictionary<int, int> Ports = new Dictionary<int, int>();

        /// <summary>
        /// Extended inputs of the board, by port
        /// </summary>
        public readonly Dictionary<int, int> PortsExtend = new Dictionary<int, int>();

        /// <summary>
        /// Is the module powered
        /// </summary>
        public bool Powered;

        /// <summary>
        /// I2C rate last configured
        /// </summary>
        public I2CRate Rate;

        /// <summary>
        /// Returns the board of a type and instance, made on first use
        /// </summary>
        public static SimulatedBoard Get(DEVICETYPE type, ushort instance)
        {
            lock (boards)
            {
                int key = (int)type * CMISAPIWrapper.BoardsPerType + instance;
                SimulatedBoard board;
                if (!boards.TryGetValue(key, out board))
                {
                    board = new SimulatedBoard(type);
                    boards[key] = board;
                }
                return board;
            }
        }

        /// <summary>
        /// Reads one register; addresses past 255 read as 0
        /// </summary>
        public byte Read(int address)
        {
            lock (lower)
            {
                if (address < 0 || address > 255) { return 0; }
                return address < 128 ? lower[address] : Page(lower[127])[address - 128];
            }
        }

        /// <summary>
        /// Writes one register; a write to 127 selects the upper page
        /// </summary>
        public bool Write(int address, int value)
        {
            lock (lower)
            {
                if (address < 0 || address > 255) { return false; }
                if (address < 128) { lower[address] = (byte)value; }
                else { Page(lower[127])[address - 128] = (byte)value; }
                return true;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Makes a board whose module starts with plausible CMIS contents
        /// </summary>
        private SimulatedBoard(DEVICETYPE type)
        {
            // Identifier: 0x19 OSFP, 0x18 QSFP-DD
            lower[0] = (byte)(type == DEVICETYPE.OSFP ? 0x19 : 0x18);
            // Module flags: some supply, temperature, aux and vendor alarms and warnings
            lower[9] = 0x21;
            lower[10] = 0x84;
            lower[11] = 0x12;
            // Temperature 35.5 degC (1/256 degC), supply 3.3 V (100 uV), aux 1 25 %, aux 2 -10 %, aux 3
            SetWord(14, 0x2380);
            SetWord(16, 33000);
            SetWord(18, 8192);
            SetWord(20, 0xF333);
            SetWord(22, 0x2B5C);

            // Page 00h: identifier and vendor name (129-144), checksum of 128-221 at 222
            var page0 = Page(0);
            page0[0] = lower[0];
            System.Text.Encoding.ASCII.GetBytes("SIMULATED MCB   ").CopyTo(page0, 1);
            page0[222 - 128] = Sum(page0, 128, 221);
            // Page 01h: some advertising bytes, checksum of 130-254 at 255
            var page1 = Page(1);
            page1[130 - 128] = 0x12;
            page1[155 - 128] = 0x0F;
            page1[255 - 128] = Sum(page1, 130, 254);
            // Page 02h: temperature high alarm 75 degC, low alarm -5 degC, checksum of 128-254 at 255
            var page2 = Page(2);
            page2[0] = 0x4B;
            page2[2] = 0xFB;
            page2[255 - 128] = Sum(page2, 128, 254);
            // Page 11h: lane flags 134-152
            var page11 = Page(0x11);
            page11[134 - 128] = 0x01;
            page11[135 - 128] = 0x03;
            page11[136 - 128] = 0x80;
            page11[139 - 128] = 0x0C;
            page11[146 - 128] = 0xF0;
            page11[152 - 128] = 0x41;
        }

        /// <summary>
        /// Returns the upper memory of a page, made on first use
        /// </summary>
        private byte[] Page(int page)
        {
            byte[] data;
            if (!pages.TryGetValue(page, out data))
            {
                data = new byte[128];
                pages[page] = data;
            }
            return data;
        }

        /// <summary>
        /// Stores a 16-bit value, most significant byte first, in lower memory
        /// </summary>
        private void SetWord(int address, int value)
        {
            lower[address] = (byte)(value >> 8);
            lower[address + 1] = (byte)value;
        }

        /// <summary>
        /// Low byte of the sum of an upper page's bytes from first to last address
        /// </summary>
        private static byte Sum(byte[] page, int first, int last)
        {
            int sum = 0;
            for (int address = first; address <= last; address++)
            {
                sum += page[address - 128];
            }
            return (byte)sum;
        }
        #endregion
    }
}
