// Simulated stand-in for the MCB board's driver library (namespace CMIS): the driver object MainWindow
// talks to, working on a SimulatedBoard. A real rig uses the vendor's library instead.
using System;

namespace CMIS
{
    /// <summary>
    /// Driver of one board: connection, module memory over I2C, measurements and the board's own signals
    /// </summary>
    public class MSAManager
    {
        #region Private Members
        /// <summary>
        /// Firmware revision of the simulated boards
        /// </summary>
        private const int SimulatedFirmware = 18;

        /// <summary>
        /// Board this manager drives
        /// </summary>
        private readonly SimulatedBoard board;

        /// <summary>
        /// Instance of the board
        /// </summary>
        private readonly ushort instance;

        /// <summary>
        /// Is this manager connected
        /// </summary>
        private volatile bool connected;
        #endregion

        #region Public Members
        /// <summary>
        /// Device type as an integer: 0 OSFP, 1 QSFP-DD
        /// </summary>
        public int DeviceId { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public MSAManager(DEVICETYPE type, ushort instance)
        {
            DeviceId = (int)type;
            this.instance = instance;
            board = SimulatedBoard.Get(type, instance);
        }

        /// <summary>
        /// Connects to the board; true for an enumerated board
        /// </summary>
        public bool Connect()
        {
            connected = instance < CMISAPIWrapper.BoardsPerType;
            return connected;
        }

        /// <summary>
        /// Is connected
        /// </summary>
        public bool IsConnected()
        {
            return connected;
        }

        /// <summary>
        /// Disconnects from the board
        /// </summary>
        public bool Disconnect()
        {
            connected = false;
            return true;
        }

        /// <summary>
        /// Pings the board and reads its firmware revision; true while connected
        /// </summary>
        public bool Ping(ref FWInfo info)
        {
            if (connected) { info.FWRev = SimulatedFirmware; }
            return connected;
        }
        #endregion

        #region I2C
        /// <summary>
        /// Writes one register; a write to 127 selects the upper page
        /// </summary>
        public bool I2CWrite(int address, int value)
        {
            return board.Write(address, value);
        }

        /// <summary>
        /// Reads 32 consecutive registers from address; those past 255 read as 0
        /// </summary>
        public byte[] I2CRead(int address)
        {
            var data = new byte[32];
            ReadAddresses(address, 0, ref data);
            return data;
        }

        /// <summary>
        /// Writes consecutive registers from address
        /// </summary>
        public bool I2CSequentialWrite(int address, byte[] data)
        {
            bool result = true;
            for (int i = 0; i < data.Length; i++)
            {
                result &= board.Write(address + i, data[i]);
            }
            return result;
        }

        /// <summary>
        /// Fills buffer from index offset to its end with consecutive registers from address
        /// </summary>
        public bool ReadAddresses(int address, int offset, ref byte[] buffer)
        {
            for (int i = offset; i < buffer.Length; i++)
            {
                buffer[i] = board.Read(address + i - offset);
            }
            return true;
        }

        /// <summary>
        /// Is a bit of a register value set
        /// </summary>
        public bool IsBitSet(byte value, BITS bit)
        {
            return (value & (1 << (int)bit)) != 0;
        }
        #endregion

        #region Measurements
        /// <summary>
        /// Signed 16-bit value at address in 1/256 degC, rounded to digits
        /// </summary>
        public double TemperatureMeasurement(int address, int digits)
        {
            return Math.Round((short)Word(address) / 256.0, digits);
        }

        /// <summary>
        /// Unsigned 16-bit value at address in 100 uV, as volts
        /// </summary>
        public double SupplyVoltageMeasurements(int address)
        {
            return Word(address) * 0.0001;
        }

        /// <summary>
        /// Aux monitor 1 (18-19) in percent of full scale
        /// </summary>
        public double TECSuplyCurrent1()
        {
            return Math.Round((short)Word(18) * 100.0 / 32767, 2);
        }

        /// <summary>
        /// Aux monitor 2 (20-21) in percent of full scale
        /// </summary>
        public double TECSuplyCurrent2()
        {
            return Math.Round((short)Word(20) * 100.0 / 32767, 2);
        }

        /// <summary>
        /// 16-bit value at address, most significant byte first
        /// </summary>
        private int Word(int address)
        {
            return (board.Read(address) << 8) | board.Read(address + 1);
        }
        #endregion

        #region Board
        /// <summary>
        /// Value of a port
        /// </summary>
        public int GetPort(int port)
        {
            int value;
            board.Ports.TryGetValue(port, out value);
            return value;
        }

        /// <summary>
        /// Sets a port's value
        /// </summary>
        public void SetPort(int port, int value)
        {
            board.Ports[port] = value;
        }

        /// <summary>
        /// Extended inputs of a port
        /// </summary>
        public int GetPortExtend(int port)
        {
            int value;
            board.PortsExtend.TryGetValue(port, out value);
            return value;
        }

        /// <summary>
        /// Switches module power
        /// </summary>
        public void SetPower(int on)
        {
            board.Powered = on != 0;
        }

        /// <summary>
        /// Sets the I2C rate
        /// </summary>
        public void I2CConfig(I2CRate rate)
        {
            board.Rate = rate;
        }

        /// <summary>
        /// Module supply voltage of the board: 3.3 V while powered
        /// </summary>
        public double Get_VCC()
        {
            return board.Powered ? 3.3 : 0;
        }

        /// <summary>
        /// Module supply current of a sense channel, in A
        /// </summary>
        public double GetCurrent_sens(int channel)
        {
            return board.Powered ? 0.42 + 0.01 * channel : 0;
        }

        /// <summary>
        /// Board temperature of a sensor, in degC
        /// </summary>
        public double Get_temperature(int sensor)
        {
            return 28.5 + 1.25 * sensor;
        }
        #endregion
    }
}
