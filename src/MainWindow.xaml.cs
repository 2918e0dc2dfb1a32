/*
 * Drives a desktop window that talks to a module over I2C through MSAManager: it connects to a
 * chosen USB instance, reads and writes single bytes, address ranges and a 640-row memory table
 * with page checksums, sets and reads control pins, and shows live readings and alarm flag LEDs. A
 * background thread, started on the first successful connect, waits 300 ms between polls and hands
 * text and brush updates to the UI thread through Dispatcher.Invoke. UI handlers that use the bus
 * call PauseMonitor first, which waits until that thread answers requestSleep with threadIsSleep,
 * and call ResumeMonitor when done, so their transfers do not interleave with polling. Register
 * 127 selects the page seen at addresses 128–255, and because polling leaves page 11h selected,
 * most handlers write it before their paged accesses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CMIS;


namespace MXPM70_DVT
{
    public partial class MainWindow
    {
        #region Private Members

        /// <summary>
        /// Core CMIS function wrapper object that is the main driver object for all device interface commands
        /// </summary>
        private MSAManager msaManager;

        /// <summary>
        /// Stores hw count of CMIS
        /// </summary>
        private uint deviceCount;

        /// <summary>
        /// Is MSA connected
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Has detection hw completed
        /// </summary>
        private bool isDetectHwDone;

        /// <summary>
        /// Delegate used to update a textbox
        /// </summary>
        private delegate void SetTextBoxDelegate(object[] objects);

        /// <summary>
        /// Delegate used to update a flag LED
        /// </summary>
        private delegate void SetActionDelegate(object[] objects);

        /// <summary>
        /// private delegate object to update textbox
        /// </summary>
        private SetTextBoxDelegate UpdateTextBox;

        /// <summary>
        /// private delegate object to update asserted caution
        /// </summary>
        private SetActionDelegate SetActionFlagAssertedLed;

        /// <summary>
        /// Local variable to store read value
        /// </summary>
        private byte[] ReadBuff;

        /// <summary>
        /// Page selection
        /// </summary>
        public byte MemPage;

        /// <summary>
        /// Parameters to be use to update flags
        /// </summary>
        private object[] FlagParameters;

        /// <summary>
        /// Parameters to be use for textbox
        /// </summary>
        private object[] parameters;
        /// <summary>
        /// Colors use for emulating LED
        /// </summary>
        private System.Windows.Media.RadialGradientBrush Ellipse_On;
        /// <summary>
        /// Brush for an asserted flag: FlagAssertedLed fills an LED with it when its bit is set, a
        /// red centre fading to light gray at the edge.
        /// </summary>
        private System.Windows.Media.RadialGradientBrush Ellipse_Off;
        /// <summary>
        /// Brush for a cleared flag: the transparent centre leaves only the light gray rim of the
        /// gradient, so the LED looks off.
        /// </summary>
        private System.Windows.Media.RadialGradientBrush Ellipse_Disabled;

        /// <summary>
        /// Number of lost connection
        /// </summary>
        private int usbConTimesLost;
        /// <summary>
        /// Enables monitor
        /// </summary>
        private bool enableMonitor;
        /// <summary>
        /// Is thread to sleep
        /// </summary>
        public bool threadIsSleep;
        /// <summary>
        /// Is thread requested to sleep
        /// </summary>
        public bool requestSleep;
        /// <summary>
        /// Is monitor paused
        /// </summary>
        public bool monitorIsPaused;
        /// <summary>
        /// Monitoring thread
        /// </summary>
        private System.Threading.Thread monitorThread;
        #endregion

        #region Private Functions
        #region MonitoringThread
        /// <summary>
        /// Pause monitor
        /// </summary>
        private void PauseMonitor()
        {
            // When the monitor is already paused by the user, the thread is already idle, so the
            // handshake is skipped. Without a monitoring thread nobody would answer it.
            if (!monitorIsPaused && monitorThread != null)
            {
                // The monitoring thread checks this flag at the top of each loop and answers by
                // setting threadIsSleep. No bus traffic from it may overlap the caller's own I2C
                // access after this loop returns. A stale true is cleared first, so only a fresh
                // acknowledgement ends the wait.
                threadIsSleep = false;
                requestSleep = true;
                while (!threadIsSleep)
                {
                    // The wait runs on the UI thread. DoEvents lets queued dispatcher work run,
                    // including the monitoring thread's Dispatcher.Invoke calls. With a plain busy
                    // wait those calls could not complete, the thread would never come back to the
                    // top of its loop to acknowledge, and both threads would hang.
                    DoEvents();
                }
            }
        }
        /// <summary>
        /// Resume monitoring
        /// </summary>
        public void ResumeMonitor()
        {
            // While the user has paused polling through StopMonitor, monitorIsPaused is true and
            // this does nothing, so a handler that finishes its bus work does not restart polling
            // the user stopped. ResumeMonitorManual is the path that ignores this flag.
            if (!monitorIsPaused)
            {
                requestSleep = false;
                // The monitoring thread sets this flag itself. It is cleared here so that
                // StopMonitor sees a running monitor.
                threadIsSleep = false;
            }
        }
        /// <summary>
        /// Do events
        /// </summary>
        private void DoEvents()
        {
            // Pushes a nested dispatcher frame and queues a Normal-priority callback that ends it.
            // PushFrame returns only after that callback runs, and work already queued at Normal
            // or higher priority runs first, so one call drains the pending UI work once. It must
            // run on a thread that owns a dispatcher, here the UI thread.
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new System.Threading.SendOrPostCallback(delegate (object arg)
                {
                    // The frame arrives as the callback argument; setting Continue to false makes
                    // the PushFrame call return once this callback is done.
                    var f = arg as System.Windows.Threading.DispatcherFrame;
                    if (f != null) f.Continue = false;
                }), frame);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Resume monitor manually
        /// </summary>
        public void ResumeMonitorManual()
        {
            // Clears both flags without looking at monitorIsPaused, so polling restarts even after
            // a user pause; StopMonitor resets monitorIsPaused itself right after.
            requestSleep = false;
            threadIsSleep = false;
        }
        /// <summary>
        /// Stop monitor function
        /// </summary>
        private void StopMonitor()
        {
            // threadIsSleep tells which way the toggle goes: false means the thread is polling, so
            // this press pauses it; true means it is idle, so this press resumes it. The button
            // label shows the action the next press takes.
            if (!threadIsSleep)
            {
                PauseMonitor();
                // Set only after PauseMonitor returns: PauseMonitor skips its handshake when
                // monitorIsPaused is already true, so setting it earlier would leave the thread
                // running.
                monitorIsPaused = true;
                monitorTab.btn_refresh.Content = "Resume Monitor";
            }
            else
            {
                ResumeMonitorManual();
                monitorIsPaused = false;
                monitorTab.btn_refresh.Content = "Pause Monitor";
            }
        }

        #endregion
        #region Public Members

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent must come first, because the steps below set properties of
            // XAML-named elements such as elps_connection and comboDeviceType.
            InitializeComponent();

            // A manager exists from the start, for DEVICETYPE.QDD and instance 0, so handlers can
            // call IsConnected before any instance is chosen; comboDeviceInstance_DropDownClosed
            // replaces it once the user picks one.
            msaManager = new MSAManager(DEVICETYPE.QDD, 0);
            deviceCount = 0;
            isDetectHwDone = false;
            elps_connection.Fill = System.Windows.Media.Brushes.Red;
            // Setting SelectedIndex does not raise DropDownClosed, so
            // comboDeviceType_DropDownClosed does not run here and the control signal labels keep
            // their XAML values.
            comboDeviceType.SelectedIndex = 0;

            // The flag polling loop indexes this buffer by register offset from its start address.
            // ReadAddresses fills it by reference. It holds the lane flags 134-152 of page 11h.
            ReadBuff = new byte[19];
            // Both parameter arrays are allocated once and reused by every FlagAsserted and
            // SetTextBoxt call, so each call overwrites the values of the previous one.
            FlagParameters = new object[2];
            parameters = new object[2];
            // These delegate fields are what Dispatcher.Invoke receives; the method group binds to
            // the object[] overload of SetTextBoxt, the one that matches SetTextBoxDelegate.
            UpdateTextBox = SetTextBoxt;
            SetActionFlagAssertedLed = FlagAssertedLed;
            // RadialGradientBrush runs from the first colour at the centre to the second at the
            // edge, so all three LED brushes share the light gray rim.
            Ellipse_On = new System.Windows.Media.RadialGradientBrush(System.Windows.Media.Colors.Lime, System.Windows.Media.Colors.LightGray);
            Ellipse_Off = new System.Windows.Media.RadialGradientBrush(System.Windows.Media.Colors.Red, System.Windows.Media.Colors.LightGray);
            Ellipse_Disabled = new System.Windows.Media.RadialGradientBrush(System.Windows.Media.Colors.Transparent, System.Windows.Media.Colors.LightGray);

            #region User Control Events
            // The user controls raise these events for button presses and edits; the handlers that
            // touch the bus check the connection and pause polling themselves.
            i2cRW.OnMemoryPageChange += I2cRW_OnMemoryPageChange;
            i2cRW.OnReadTriggered += I2cRW_OnReadTriggered;
            i2cRW.OnWriteTriggered += I2cRW_OnWriteTriggered;
            i2cRW.OnMultiReadTriggered += I2cRW_OnMultiReadTriggered;
            i2cRW.OnMultiWriteTriggered += I2cRW_OnMultiWriteTriggered;
            i2cRW.OnRefreshTriggered += I2cRW_OnRefreshTriggered;

            controlSignal.OnSignalChanged += ControlSignal_OnSignalChanged;
            controlSignal.OnSignalRefreshed += ControlSignal_OnSignalRefreshed;
            controlSignal.OnRateChanged += ControlSignal_OnRateChanged;

            msaTable.OnRefreshTriggered += MsaTable_OnRefreshTriggered;
            msaTable.OnWriteTriggered += MsaTable_OnWriteTriggered;
            msaTable.OnPasswordTriggered += MsaTable_OnPasswordTriggered;

            // The monitor tab has two actions: OnRefreshPressed toggles polling through
            // StopMonitor, OnRefreshMCBPressed reads a one-off set of values.
            monitorTab.OnRefreshPressed += monitorTab_OnRefreshPressed;
            monitorTab.OnRefreshMCBPressed += monitorTab_OnRefreshMCBPressed;
            #endregion
        }

        /// <summary>
        /// Updates textbox value
        /// </summary>
        /// <param name="objects">textbox to be updated and text to be used</param>
        void SetTextBoxt(object[] objects)
        {
            ((System.Windows.Controls.TextBox)objects[0]).Text = (string)objects[1];
        }
        /// <summary>
        /// Updates textbox value
        /// </summary>
        /// <param name="tx">textbox to be updated</param>
        /// <param name="text">text to bu used</param>
        void SetTextBoxt(System.Windows.Controls.TextBox tx, String text)
        {
            // Callable from either thread. Dispatcher.Invoke is synchronous: on the monitoring
            // thread it waits until the UI thread has assigned the text, and on the UI thread it
            // also completes before returning. The shared parameters array therefore only has to
            // stay intact until Invoke returns, and the pause handshake keeps the two threads from
            // filling it at once.
            parameters[0] = tx;
            parameters[1] = text;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, UpdateTextBox, parameters);
        }

        /// <summary>
        /// Updates flag LED to asserted or cleared
        /// </summary>
        /// <param name="objects">Ellipse to be updated and its status</param>
        public void FlagAssertedLed(object[] objects)
        {
            // objects[0] must be the ellipse and objects[1] the boxed bool, in the order
            // FlagAsserted stores them; any other order or type throws InvalidCastException.
            var status = (bool)objects[1]; var e = (System.Windows.Shapes.Ellipse)objects[0];
            if (status)
            {
                e.Fill = Ellipse_Off;
            }
            else
            {
                e.Fill = Ellipse_Disabled;
            }
        }

        /// <summary>
        /// Updates flag LED on the UI thread
        /// </summary>
        /// <param name="ellipse">Ellipse to be updated.</param>
        /// <param name="status">Flag is to be asserted.</param>
        public void FlagAsserted(ref System.Windows.Shapes.Ellipse ellipse, bool status)
        {
            // The ref parameter only passes the field in; the ellipse object is what gets stored
            // and repainted. Invoke waits for FlagAssertedLed to finish, which is what lets the
            // next call overwrite FlagParameters.
            FlagParameters[0] = ellipse;
            FlagParameters[1] = status;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, SetActionFlagAssertedLed, FlagParameters);
        }

        /// <summary>
        /// MCB refresh
        /// </summary>
        private void monitorTab_OnRefreshMCBPressed()
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Runs on the UI thread, so the SetTextBoxt calls below complete at once, and
            // PauseMonitor keeps the polling thread from reading the bus meanwhile.
            PauseMonitor();
            System.Threading.Thread.Sleep(200);
            // The format "0.##" keeps at most two decimals and drops trailing zeros: 3.3049
            // becomes "3.3" and 0.5 stays "0.5".
            SetTextBoxt(monitorTab.val_vcc, msaManager.Get_VCC().ToString("0.##") + " V");
            SetTextBoxt(monitorTab.val_current, msaManager.GetCurrent_sens(0).ToString("0.##") + " A");
            // Sensors 0 and 1 of Get_temperature fill the two temperature boxes, which get no unit
            // appended, unlike the voltage and current.
            SetTextBoxt(monitorTab.val_temp1, msaManager.Get_temperature(0).ToString("0.##"));
            SetTextBoxt(monitorTab.val_temp2, msaManager.Get_temperature(1).ToString("0.##"));

            // Resumes polling unless the user had paused it with the monitor button.
            ResumeMonitor();
        }
        /// <summary>
        /// Monitor refresh
        /// </summary>
        private void monitorTab_OnRefreshPressed()
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // No ResumeMonitor follows here: StopMonitor itself leaves polling paused or running
            // according to the toggle.
            StopMonitor();
        }
        /// <summary>
        /// THread function for monitoring
        /// </summary>
        private void Monitoring()
        {
            // The loop has no exit; Window_Closed aborts the thread. Each pass either idles for 50
            // ms, or waits 300 ms and, if still allowed, pings the module, posts five readings and
            // repaints every flag LED.
            while (true)
            {
                if (requestSleep || !msaManager.IsConnected())
                {
                    // Being disconnected counts as idle too, so a pause requested while no device
                    // is connected is acknowledged within one 50 ms pass.
                    threadIsSleep = true;
                    System.Threading.Thread.Sleep(50);
                    continue;
                }
                System.Threading.Thread.Sleep(300);
                // The request is checked again after the 300 ms wait, so a pause that arrives
                // during the wait is answered before any bus traffic; one that arrives after this
                // check waits until the pass has finished.
                if (!requestSleep)
                {
                    // With polling disabled the loop keeps cycling through the 300 ms wait without
                    // touching the bus; a pause request is still answered at the top of the next
                    // pass.
                    if (!enableMonitor){continue;}

                    #region Ping
                    // Ping fills fwModule, but here only its success counts.
                    var fwModule = new FWInfo(); 
                    if(!msaManager.Ping(ref fwModule))
                    {
                        // usbConTimesLost counts consecutive failed pings, and any success resets
                        // it to 0. The test runs before the increment, so four failures raise it
                        // to 4 and the fifth disconnects.
                        if (usbConTimesLost > 3)
                        {
                            // Polling is switched off before disconnecting, so later passes land
                            // in the idle branch. The button and LED belong to the UI thread and
                            // are changed through the dispatcher.
                            enableMonitor = false;
                            msaManager.Disconnect();
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                btnInitialize.Content = "Initialize";
                                elps_connection.Fill = System.Windows.Media.Brushes.Red;
                            }));
                            // The message box is shown from the monitoring thread and blocks this
                            // loop until it is closed; the continue then sends the next pass to
                            // the idle branch.
                            MessageBox.Show("USB connection lost. Host disconnected.", "CMIS Host", MessageBoxButton.OK, MessageBoxImage.Warning);
                            continue;
                        }
                        else
                        {
                            usbConTimesLost++;
                        }
                    }
                    else
                    {
                        usbConTimesLost = 0;
                    }
                    #endregion

                    // Each SetTextBoxt blocks until the UI thread has written the text, so a busy
                    // UI thread slows the pass. Empty-string concatenation formats with the
                    // default ToString; only the supply voltage is limited to two decimals.
                    SetTextBoxt(monitorTab.txt_temp, "" + msaManager.TemperatureMeasurement(14, 2));
                    SetTextBoxt(monitorTab.txt_supply3_3, "" + msaManager.SupplyVoltageMeasurements(16).ToString("0.##"));
                    SetTextBoxt(monitorTab.txt_TECsupplyCurr1, "" + msaManager.TECSuplyCurrent1());
                    SetTextBoxt(monitorTab.txt_TECsupplyCurr2, "" + msaManager.TECSuplyCurrent2());
                    SetTextBoxt(monitorTab.txt_LaserTemp, "" + msaManager.SupplyVoltageMeasurements(22));

                    #region Flag changes Monitoring
                    //Access page 11h
                    msaManager.I2CWrite(127, 0x11);
                    //Read registers 134-152 sticky alarm/warning flags
                    msaManager.ReadAddresses(134, 0, ref ReadBuff);

                    //strFlags_AlrmWrn_State_Changed
                    FlagAsserted(ref monitorTab.elps_sttch7, msaManager.IsBitSet(ReadBuff[0], BITS.BIT7));
                    // ReadBuff[k] holds register 134 + k of page 11h, and each LED name ends with
                    // the bit it shows: elps_sttch6 is bit 6 of register 134. A set bit paints the
                    // asserted brush, a clear bit the disabled one.
                    FlagAsserted(ref monitorTab.elps_sttch6, msaManager.IsBitSet(ReadBuff[0], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_sttch5, msaManager.IsBitSet(ReadBuff[0], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_sttch4, msaManager.IsBitSet(ReadBuff[0], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_sttch3, msaManager.IsBitSet(ReadBuff[0], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_sttch2, msaManager.IsBitSet(ReadBuff[0], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_sttch1, msaManager.IsBitSet(ReadBuff[0], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_sttch0, msaManager.IsBitSet(ReadBuff[0], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_Fault
                    FlagAsserted(ref monitorTab.elps_txFault7, msaManager.IsBitSet(ReadBuff[1], BITS.BIT7));
                    // ReadBuff[1] is register 135; the same eight-LEDs-per-register pattern
                    // repeats for each group down to register 152.
                    FlagAsserted(ref monitorTab.elps_txFault6, msaManager.IsBitSet(ReadBuff[1], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txFault5, msaManager.IsBitSet(ReadBuff[1], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txFault4, msaManager.IsBitSet(ReadBuff[1], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txFault3, msaManager.IsBitSet(ReadBuff[1], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txFault2, msaManager.IsBitSet(ReadBuff[1], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txFault1, msaManager.IsBitSet(ReadBuff[1], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txFault0, msaManager.IsBitSet(ReadBuff[1], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_LOS
                    FlagAsserted(ref monitorTab.elps_txLOS7, msaManager.IsBitSet(ReadBuff[2], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txLOS6, msaManager.IsBitSet(ReadBuff[2], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txLOS5, msaManager.IsBitSet(ReadBuff[2], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txLOS4, msaManager.IsBitSet(ReadBuff[2], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txLOS3, msaManager.IsBitSet(ReadBuff[2], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txLOS2, msaManager.IsBitSet(ReadBuff[2], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txLOS1, msaManager.IsBitSet(ReadBuff[2], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txLOS0, msaManager.IsBitSet(ReadBuff[2], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_LOL
                    FlagAsserted(ref monitorTab.elps_txLOL7, msaManager.IsBitSet(ReadBuff[3], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txLOL6, msaManager.IsBitSet(ReadBuff[3], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txLOL5, msaManager.IsBitSet(ReadBuff[3], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txLOL4, msaManager.IsBitSet(ReadBuff[3], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txLOL3, msaManager.IsBitSet(ReadBuff[3], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txLOL2, msaManager.IsBitSet(ReadBuff[3], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txLOL1, msaManager.IsBitSet(ReadBuff[3], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txLOL0, msaManager.IsBitSet(ReadBuff[3], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_Pwr_H_Alrm
                    FlagAsserted(ref monitorTab.elps_txpwrHA7, msaManager.IsBitSet(ReadBuff[5], BITS.BIT7));
                    // The groups jump from ReadBuff[3] to ReadBuff[5]: ReadBuff[4], register 138,
                    // is read but drives no LED, and the Tx power groups start at register 139.
                    FlagAsserted(ref monitorTab.elps_txpwrHA6, msaManager.IsBitSet(ReadBuff[5], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txpwrHA5, msaManager.IsBitSet(ReadBuff[5], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txpwrHA4, msaManager.IsBitSet(ReadBuff[5], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txpwrHA3, msaManager.IsBitSet(ReadBuff[5], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txpwrHA2, msaManager.IsBitSet(ReadBuff[5], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txpwrHA1, msaManager.IsBitSet(ReadBuff[5], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txpwrHA0, msaManager.IsBitSet(ReadBuff[5], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_Pwr_L_Alrm
                    FlagAsserted(ref monitorTab.elps_txpwrLA7, msaManager.IsBitSet(ReadBuff[6], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txpwrLA6, msaManager.IsBitSet(ReadBuff[6], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txpwrLA5, msaManager.IsBitSet(ReadBuff[6], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txpwrLA4, msaManager.IsBitSet(ReadBuff[6], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txpwrLA3, msaManager.IsBitSet(ReadBuff[6], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txpwrLA2, msaManager.IsBitSet(ReadBuff[6], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txpwrLA1, msaManager.IsBitSet(ReadBuff[6], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txpwrLA0, msaManager.IsBitSet(ReadBuff[6], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_Pwr_H_Warn
                    FlagAsserted(ref monitorTab.elps_txpwrHW7, msaManager.IsBitSet(ReadBuff[7], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txpwrHW6, msaManager.IsBitSet(ReadBuff[7], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txpwrHW5, msaManager.IsBitSet(ReadBuff[7], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txpwrHW4, msaManager.IsBitSet(ReadBuff[7], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txpwrHW3, msaManager.IsBitSet(ReadBuff[7], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txpwrHW2, msaManager.IsBitSet(ReadBuff[7], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txpwrHW1, msaManager.IsBitSet(ReadBuff[7], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txpwrHW0, msaManager.IsBitSet(ReadBuff[7], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_Pwr_L_Warn
                    FlagAsserted(ref monitorTab.elps_txpwrLW7, msaManager.IsBitSet(ReadBuff[8], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txpwrLW6, msaManager.IsBitSet(ReadBuff[8], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txpwrLW5, msaManager.IsBitSet(ReadBuff[8], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txpwrLW4, msaManager.IsBitSet(ReadBuff[8], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txpwrLW3, msaManager.IsBitSet(ReadBuff[8], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txpwrLW2, msaManager.IsBitSet(ReadBuff[8], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txpwrLW1, msaManager.IsBitSet(ReadBuff[8], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txpwrLW0, msaManager.IsBitSet(ReadBuff[8], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_BHA
                    FlagAsserted(ref monitorTab.elps_txBHA7, msaManager.IsBitSet(ReadBuff[9], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txBHA6, msaManager.IsBitSet(ReadBuff[9], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txBHA5, msaManager.IsBitSet(ReadBuff[9], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txBHA4, msaManager.IsBitSet(ReadBuff[9], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txBHA3, msaManager.IsBitSet(ReadBuff[9], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txBHA2, msaManager.IsBitSet(ReadBuff[9], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txBHA1, msaManager.IsBitSet(ReadBuff[9], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txBHA0, msaManager.IsBitSet(ReadBuff[9], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_BLA
                    FlagAsserted(ref monitorTab.elps_txBLA7, msaManager.IsBitSet(ReadBuff[10], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txBLA6, msaManager.IsBitSet(ReadBuff[10], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txBLA5, msaManager.IsBitSet(ReadBuff[10], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txBLA4, msaManager.IsBitSet(ReadBuff[10], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txBLA3, msaManager.IsBitSet(ReadBuff[10], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txBLA2, msaManager.IsBitSet(ReadBuff[10], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txBLA1, msaManager.IsBitSet(ReadBuff[10], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txBLA0, msaManager.IsBitSet(ReadBuff[10], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_BHW
                    FlagAsserted(ref monitorTab.elps_txBHW7, msaManager.IsBitSet(ReadBuff[11], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txBHW6, msaManager.IsBitSet(ReadBuff[11], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txBHW5, msaManager.IsBitSet(ReadBuff[11], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txBHW4, msaManager.IsBitSet(ReadBuff[11], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txBHW3, msaManager.IsBitSet(ReadBuff[11], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txBHW2, msaManager.IsBitSet(ReadBuff[11], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txBHW1, msaManager.IsBitSet(ReadBuff[11], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txBHW0, msaManager.IsBitSet(ReadBuff[11], BITS.BIT0));
                    //strFlags_AlrmWrn_Tx_BLW
                    FlagAsserted(ref monitorTab.elps_txBLW7, msaManager.IsBitSet(ReadBuff[12], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_txBLW6, msaManager.IsBitSet(ReadBuff[12], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_txBLW5, msaManager.IsBitSet(ReadBuff[12], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_txBLW4, msaManager.IsBitSet(ReadBuff[12], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_txBLW3, msaManager.IsBitSet(ReadBuff[12], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_txBLW2, msaManager.IsBitSet(ReadBuff[12], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_txBLW1, msaManager.IsBitSet(ReadBuff[12], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_txBLW0, msaManager.IsBitSet(ReadBuff[12], BITS.BIT0));
                    //strFlags_AlrmWrn_Rx_LOS
                    FlagAsserted(ref monitorTab.elps_rxLOS7, msaManager.IsBitSet(ReadBuff[13], BITS.BIT7));
                    // The Rx groups run from ReadBuff[13], register 147, to ReadBuff[18], register
                    // 152, the last byte of the 19-byte read.
                    FlagAsserted(ref monitorTab.elps_rxLOS6, msaManager.IsBitSet(ReadBuff[13], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_rxLOS5, msaManager.IsBitSet(ReadBuff[13], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_rxLOS4, msaManager.IsBitSet(ReadBuff[13], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_rxLOS3, msaManager.IsBitSet(ReadBuff[13], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_rxLOS2, msaManager.IsBitSet(ReadBuff[13], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_rxLOS1, msaManager.IsBitSet(ReadBuff[13], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_rxLOS0, msaManager.IsBitSet(ReadBuff[13], BITS.BIT0));
                    //strFlags_AlrmWrn_Rx_LOL
                    FlagAsserted(ref monitorTab.elps_rxLOL7, msaManager.IsBitSet(ReadBuff[14], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_rxLOL6, msaManager.IsBitSet(ReadBuff[14], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_rxLOL5, msaManager.IsBitSet(ReadBuff[14], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_rxLOL4, msaManager.IsBitSet(ReadBuff[14], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_rxLOL3, msaManager.IsBitSet(ReadBuff[14], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_rxLOL2, msaManager.IsBitSet(ReadBuff[14], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_rxLOL1, msaManager.IsBitSet(ReadBuff[14], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_rxLOL0, msaManager.IsBitSet(ReadBuff[14], BITS.BIT0));
                    //strFlags_AlrmWrn_Rx_Pwr_H_Alrm
                    FlagAsserted(ref monitorTab.elps_rxpwrHA7, msaManager.IsBitSet(ReadBuff[15], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA6, msaManager.IsBitSet(ReadBuff[15], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA5, msaManager.IsBitSet(ReadBuff[15], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA4, msaManager.IsBitSet(ReadBuff[15], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA3, msaManager.IsBitSet(ReadBuff[15], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA2, msaManager.IsBitSet(ReadBuff[15], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA1, msaManager.IsBitSet(ReadBuff[15], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_rxpwrHA0, msaManager.IsBitSet(ReadBuff[15], BITS.BIT0));
                    //strFlags_AlrmWrn_Rx_Pwr_L_Alrm
                    FlagAsserted(ref monitorTab.elps_rxpwrLA7, msaManager.IsBitSet(ReadBuff[16], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA6, msaManager.IsBitSet(ReadBuff[16], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA5, msaManager.IsBitSet(ReadBuff[16], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA4, msaManager.IsBitSet(ReadBuff[16], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA3, msaManager.IsBitSet(ReadBuff[16], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA2, msaManager.IsBitSet(ReadBuff[16], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA1, msaManager.IsBitSet(ReadBuff[16], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_rxpwrLA0, msaManager.IsBitSet(ReadBuff[16], BITS.BIT0));
                    //strFlags_AlrmWrn_Rx_Pwr_H_Warn
                    FlagAsserted(ref monitorTab.elps_rxpwrHW7, msaManager.IsBitSet(ReadBuff[17], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW6, msaManager.IsBitSet(ReadBuff[17], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW5, msaManager.IsBitSet(ReadBuff[17], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW4, msaManager.IsBitSet(ReadBuff[17], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW3, msaManager.IsBitSet(ReadBuff[17], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW2, msaManager.IsBitSet(ReadBuff[17], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW1, msaManager.IsBitSet(ReadBuff[17], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_rxpwrHW0, msaManager.IsBitSet(ReadBuff[17], BITS.BIT0));
                    //strFlags_AlrmWrn_Rx_Pwr_L_Warn
                    FlagAsserted(ref monitorTab.elps_rxpwrLW7, msaManager.IsBitSet(ReadBuff[18], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW6, msaManager.IsBitSet(ReadBuff[18], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW5, msaManager.IsBitSet(ReadBuff[18], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW4, msaManager.IsBitSet(ReadBuff[18], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW3, msaManager.IsBitSet(ReadBuff[18], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW2, msaManager.IsBitSet(ReadBuff[18], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW1, msaManager.IsBitSet(ReadBuff[18], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_rxpwrLW0, msaManager.IsBitSet(ReadBuff[18], BITS.BIT0));

                    //strFlags_AlrmWrn_Global
                    msaManager.ReadAddresses(8, 0, ref ReadBuff);

                    // The second read refills ReadBuff from address 8, so ReadBuff[1] to
                    // ReadBuff[3] now hold registers 9 to 11; ReadBuff[0], register 8, drives no
                    // LED. Register 9 maps bits 7–4 to the Vcc LEDs and bits 3–0 to the
                    // temperature LEDs.
                    FlagAsserted(ref monitorTab.elps_vccLW, msaManager.IsBitSet(ReadBuff[1], BITS.BIT7));
                    FlagAsserted(ref monitorTab.elps_vccHW, msaManager.IsBitSet(ReadBuff[1], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_vccLA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_vccHA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_tempLW, msaManager.IsBitSet(ReadBuff[1], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_tempHW, msaManager.IsBitSet(ReadBuff[1], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_tempLA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_tempHA, msaManager.IsBitSet(ReadBuff[1], BITS.BIT0));
                    //strFlags_AlrmWrn_Global2
                    FlagAsserted(ref monitorTab.elps_AUX_LW2, msaManager.IsBitSet(ReadBuff[2], BITS.BIT7));
                    // Register 10: bits 7–4 go to the second aux set of LEDs and bits 3–0 to the
                    // first.
                    FlagAsserted(ref monitorTab.elps_AUX_HW2, msaManager.IsBitSet(ReadBuff[2], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_AUX_LA2, msaManager.IsBitSet(ReadBuff[2], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_AUX_HA2, msaManager.IsBitSet(ReadBuff[2], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_AUX_LW1, msaManager.IsBitSet(ReadBuff[2], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_AUX_HW1, msaManager.IsBitSet(ReadBuff[2], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_AUX_LA1, msaManager.IsBitSet(ReadBuff[2], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_AUX_HA1, msaManager.IsBitSet(ReadBuff[2], BITS.BIT0));
                    //strFlags_AlrmWrn_Global3
                    FlagAsserted(ref monitorTab.elps_vendorLW, msaManager.IsBitSet(ReadBuff[3], BITS.BIT7));
                    // Register 11: bits 7–4 go to the vendor LEDs and bits 3–0 to the third aux
                    // set.
                    FlagAsserted(ref monitorTab.elps_vendorHW, msaManager.IsBitSet(ReadBuff[3], BITS.BIT6));
                    FlagAsserted(ref monitorTab.elps_vendorLA, msaManager.IsBitSet(ReadBuff[3], BITS.BIT5));
                    FlagAsserted(ref monitorTab.elps_vendorHA, msaManager.IsBitSet(ReadBuff[3], BITS.BIT4));
                    FlagAsserted(ref monitorTab.elps_AUX_LW3, msaManager.IsBitSet(ReadBuff[3], BITS.BIT3));
                    FlagAsserted(ref monitorTab.elps_AUX_HW3, msaManager.IsBitSet(ReadBuff[3], BITS.BIT2));
                    FlagAsserted(ref monitorTab.elps_AUX_LA3, msaManager.IsBitSet(ReadBuff[3], BITS.BIT1));
                    FlagAsserted(ref monitorTab.elps_AUX_HA3, msaManager.IsBitSet(ReadBuff[3], BITS.BIT0));
                    #endregion
                }
            }
        }
        #endregion

        #region Password
        /// <summary>
        /// Password event handle
        /// </summary>
        /// <param name="isSequential"></param>
        private void MsaTable_OnPasswordTriggered(bool isSequential)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            bool result; byte value;
            if (isSequential)
            {
                // The single | evaluates all four tests; any empty box returns before a byte is
                // written, so no partial password is sent.
                if (msaTable.tb_passByte1LS.Text == "" | msaTable.tb_passByte2LS.Text == "" | msaTable.tb_passByte3LS.Text == "" | msaTable.tb_passByte4LS.Text == "")
                {
                    MessageBox.Show("One of the password fields is empty.");
                    ResumeMonitor();
                    return;
                }
                // get values
                value = byte.Parse(msaTable.tb_passByte1LS.Text, System.Globalization.NumberStyles.HexNumber);
                // Each box holds one byte in hex, for example "A5" is 165; text that is not hex or
                // is above FF makes byte.Parse throw before any write is made.
                byte value2 = byte.Parse(msaTable.tb_passByte2LS.Text, System.Globalization.NumberStyles.HexNumber);
                byte value3 = byte.Parse(msaTable.tb_passByte3LS.Text, System.Globalization.NumberStyles.HexNumber);
                byte value4 = byte.Parse(msaTable.tb_passByte4LS.Text, System.Globalization.NumberStyles.HexNumber);
                //flatten
                byte[] data_array = new byte[4] { value, value2, value3, value4 };
                // The four bytes go out in one sequential write starting at register 122, so they
                // land in registers 122 to 125, the same ones the other branch writes one at a
                // time.
                result = msaManager.I2CSequentialWrite(122, data_array);

            }
            else
            {
                if (msaTable.tb_passByte1LS.Text == "" | msaTable.tb_passByte2LS.Text == "" | msaTable.tb_passByte3LS.Text == "" | msaTable.tb_passByte4LS.Text == "")
                {
                    MessageBox.Show("One of the password fields is empty.");
                    ResumeMonitor();
                    return;
                }

                value = byte.Parse(msaTable.tb_passByte1LS.Text, System.Globalization.NumberStyles.HexNumber);
                // Each write is issued even if an earlier one failed, and &= keeps result true
                // only when all four report success.
                result = msaManager.I2CWrite(122, value);

                value = byte.Parse(msaTable.tb_passByte2LS.Text, System.Globalization.NumberStyles.HexNumber);
                result &= msaManager.I2CWrite(123, value);

                value = byte.Parse(msaTable.tb_passByte3LS.Text, System.Globalization.NumberStyles.HexNumber);
                result &= msaManager.I2CWrite(124, value);

                value = byte.Parse(msaTable.tb_passByte4LS.Text, System.Globalization.NumberStyles.HexNumber);
                result &= msaManager.I2CWrite(125, value);
            }
            MessageBox.Show(result ? "Password was successfully written." : "Could not write password to module.");
            ResumeMonitor();
        }
        #endregion

        #region LoadSave
        /// <summary>
        /// MSA event handle
        /// </summary>
        /// <param name="isSequential"></param>
        private void MsaTable_OnWriteTriggered(bool[] isRO, bool isSequential)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The wait cursor covers the whole write, which runs on the UI thread; only the
            // DoEvents calls inside PauseMonitor let other UI work run meanwhile.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // The user's delay is added to a base of 10 ms: entering 5 gives 15 ms after each
            // write and page switch. Text that int.Parse rejects, an empty box included, ends the
            // handler before any write.
            int tmpDelay = 10;
            // disable monitoring
            PauseMonitor();

            // Get delay from texbox
            try
            {
                tmpDelay += int.Parse(msaTable.tb_programmingDelayLS.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Please enter a valid delay.");
                // reenble monitoring
                ResumeMonitor();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                return;
            }

            if (isSequential)
            {
                int j;
                // Block i covers table rows 128·i to 128·i + 127. Block 0 is addresses 0–127 and
                // needs no page; blocks 1 to 4 are addresses 128–255 of pages 0 to 3, selected
                // through register 127. For example row 300 is block 2, offset 44, written to
                // address 172 of page 1.
                for (int i = 0; i < 5; i++)
                {
                    if (i != 0)
                    {
                        // The page is switched once per block and stays selected for every write
                        // of that block.
                        msaManager.I2CWrite(127, i - 1);
                        System.Threading.Thread.Sleep(tmpDelay);
                    }

                    List<byte> tmpWriteArray = new List<byte>();
                    // A run is a stretch of consecutive writable rows: tmpSeqStartBufferPos is its
                    // first offset in the block, or -1 while no run is open, and tmpWriteArray
                    // collects its bytes in order.
                    int tmpSeqStartBufferPos = -1;
                    bool inSequence = false;
                    for (j = 0; j < 128; j++)
                    {
                        // isRO is indexed by the row itself, as the data below is.
                        if (!isRO[j + (128 * i)])
                        {
                            if (tmpSeqStartBufferPos == -1)
                            {
                                tmpSeqStartBufferPos = j;
                                inSequence = true;
                            }
                            // Column 1 of the table holds the byte as hex text; Byte.Parse throws
                            // on text that is not a hex byte, and the writes already sent stay in
                            // place.
                            tmpWriteArray.Add(Byte.Parse(msaTable.msaTable.Rows[j + (128 * i)][1].ToString(), System.Globalization.NumberStyles.HexNumber));
                            //64 block on IDPROMA2, out side of page select is restricted to 128, set block write in page 4
                            if(i==4&&tmpWriteArray.Count%8==0&&tmpWriteArray.Count!=0)
                            {
                                // On page 3 a run is flushed every eight bytes. For writable
                                // offsets 10 to 25, the bytes of 10–17 go to address 138 and those
                                // of 18–25 to 146; resetting the start to -1 lets the next
                                // writable row open a new run. This flush waits a fixed 80 ms
                                // instead of the user's delay.
                                int actualAddress = tmpSeqStartBufferPos + 128;
                                msaManager.I2CSequentialWrite(actualAddress, tmpWriteArray.ToArray());
                                System.Threading.Thread.Sleep(80);
                                tmpWriteArray = new List<byte>();
                                inSequence = false;
                                tmpSeqStartBufferPos = -1;
                            }
                        }
                        else
                        {
                            if (inSequence)
                            {
                                // A read-only row ends the open run, which goes out in one
                                // transfer; block 0 uses the offset as the address, the other
                                // blocks add 128.
                                msaManager.I2CSequentialWrite(i < 1 ? tmpSeqStartBufferPos : tmpSeqStartBufferPos + 128, tmpWriteArray.ToArray());
                                System.Threading.Thread.Sleep(tmpDelay);
                                tmpWriteArray.Clear();
                                tmpSeqStartBufferPos = -1;
                                inSequence = false;
                            }
                        }
                    }
                    // The run still open at the end of the block is written here, before the next
                    // block switches the page.
                    msaManager.I2CSequentialWrite(i < 1 ? tmpSeqStartBufferPos : tmpSeqStartBufferPos + 128, tmpWriteArray.ToArray());
                    System.Threading.Thread.Sleep(tmpDelay);
                    tmpWriteArray.Clear();
                    tmpSeqStartBufferPos = -1;
                    inSequence = false;
                }
            }
            else
            {
                // Row by row, the same 640 rows are written with the same page and address mapping
                // as the sequential branch, one I2CWrite per writable row.
                for (int i = 0; i < (128 * 5); i++)
                {
                    // The page is switched at the first row of every block after the first,
                    // whether or not that row is writable.
                    if (i % 128 == 0 && i != 0)
                    {
                        msaManager.I2CWrite(127, (i / 128) - 1);
                        System.Threading.Thread.Sleep(tmpDelay);
                    }
                    if (!isRO[i])
                    {
                        // Example: row 600 lies in block 4, so page 3 was selected at row 512, and
                        // the byte goes to (600 % 128) + 128 = 216.
                        msaManager.I2CWrite(i < 128 ? i : (i % 128) + 128, Byte.Parse(msaTable.msaTable.Rows[i][1].ToString(), System.Globalization.NumberStyles.HexNumber));
                        System.Threading.Thread.Sleep(tmpDelay);
                    }
                }
            }
            // enable monitoring
            ResumeMonitor();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// MSA Save
        /// </summary>
        private void MsaTable_OnRefreshTriggered()
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // disable monitoring
            PauseMonitor();

            // Update optics
            byte[] singleByteArray;
            int j;
            // Reads the 640 table rows in 32-byte chunks, 20 reads in all, with the same layout as
            // the write handler: rows 0–127 from addresses 0–127, and each later block of 128 from
            // addresses 128–255 of pages 0 to 3. The page register is written only at a block
            // boundary.
            for (int i = 0; i < 128 * 5; i += 32)
            {
                if (i % 128 == 0 && i != 0) { msaManager.I2CWrite(127, i / 128 - 1); }
                // Each read must return at least 32 bytes, because the inner loop indexes elements
                // 0 to 31 of the result.
                singleByteArray = msaManager.I2CRead(i < 128 ? i : (i % 128) + 128);
                for (j = 0; j < 32; j++)
                {
                    // Column 1 gets the hex text, column 2 the same value as an integer, column 3
                    // its character and column 5 the row's check state from RowisChecked; byte
                    // 0x41 gives "41", 65 and 'A'.
                    msaTable.msaTable.Rows[i + j][1] = (singleByteArray[j]).ToString("X2");
                    msaTable.msaTable.Rows[i + j][2] = Int32.Parse(msaTable.msaTable.Rows[i + j][1].ToString(), System.Globalization.NumberStyles.HexNumber);
                    msaTable.msaTable.Rows[i + j][3] = Convert.ToChar(Int32.Parse(msaTable.msaTable.Rows[i + j][1].ToString(), System.Globalization.NumberStyles.HexNumber));
                    msaTable.msaTable.Rows[i + j][5] = msaTable.RowisChecked[i + j];
                }
            }
            // The grid is bound to a copy of the table, so it shows the data as it stood at the
            // end of this refresh.
            msaTable.msaGrid.DataSource = msaTable.msaTable.Copy();

            //read the 60 bytes of checksum in page 0 - mandatory to perform the calc in the module
            msaTable.tb_CalculatedCheckSum128_222.Text = calc_CheckSum128_221val();
            // Page 0's computed sum of addresses 128–221 is compared with the stored byte at 222,
            // and the sums of pages 1 and 2 with their byte at 255. Each calc function selects its
            // own page, and the page is written again before each stored byte is read.
            msaManager.I2CWrite(127, 0);
            singleByteArray = msaManager.I2CRead(222);
            msaTable.tb_StoredCheckSum128_222.Text = singleByteArray[0].ToString("X2");

            msaTable.tb_CalculatedCheckSum128_254P1.Text = calc_CheckSum130_254valPage01();
            msaManager.I2CWrite(127, 1);
            singleByteArray = msaManager.I2CRead(255);
            msaTable.tb_StoredCheckSum128_254P1.Text = singleByteArray[0].ToString("X2");

            msaTable.tb_CalculatedCheckSum128_254P2.Text = calc_CheckSum128_254valPage02();
            msaManager.I2CWrite(127, 2);
            singleByteArray = msaManager.I2CRead(255);
            msaTable.tb_StoredCheckSum128_254P2.Text = singleByteArray[0].ToString("X2");
            ResumeMonitor();
        }

        #region CheckSum
        /// <summary>
        /// Calculate Check sum 128-221.
        /// </summary>
        /// <returns></returns>
        public string calc_CheckSum128_221val()
        {
            // A byte loop counter is enough here because the limit of 94 stays below 256.
            byte bytePos;
            // Three 32-byte reads at 128, 160 and 192 fill the 96-byte buffer; CopyTo throws if a
            // read returns more bytes than fit from its offset.
            byte[] buffer = new byte[96];
            int sum = 0;
            msaManager.I2CWrite(127, 0x00);

            for (int buffPos = 0; buffPos < 96; buffPos += 32)
            {
                msaManager.I2CRead(128 + buffPos).CopyTo(buffer, buffPos);
            }

            // Buffer indices 0..93 are addresses 128..221 and are summed as plain integers. The
            // largest sum is 94 × 255 = 23970, which fits in four hex digits.
            for (bytePos = 0; bytePos < 94; bytePos++)
            {
                sum = sum + buffer[bytePos];
            }

            // "X4" gives at least four hex digits and Substring(2, 2) keeps the last two, the low
            // byte of the sum: a sum of 300 gives "012C" and returns "2C".
            return sum.ToString("X4").Substring(2, 2);
        }
        /// <summary>
        /// Calculate Check sum 130-254.
        /// </summary>
        /// <returns></returns>
        public string calc_CheckSum130_254valPage01()
        {
            // bytePos can be a byte because it stops at 127. The buffer covers addresses 128–255
            // of page 1 in four 32-byte reads.
            byte bytePos;
            byte[] buffer = new byte[128];
            int sum = 0;
            msaManager.I2CWrite(127, 0x01);

            for (int buffPos = 0; buffPos < 128; buffPos += 32)
            {
                msaManager.I2CRead(128 + buffPos).CopyTo(buffer, buffPos);
            }

            // Starting at index 2 sums addresses 130 to 254, 125 bytes; the largest sum, 125 × 255
            // = 31875, still has four hex digits, so the last two are the low byte.
            for (bytePos = 0x02; bytePos < 127; bytePos++)
            {
                sum = sum + buffer[bytePos];
            }

            return sum.ToString("X4").Substring(2, 2);
        }
        /// <summary>
        /// ALternate Check sum 128-254.
        /// </summary>
        /// <returns></returns>
        public string calc_CheckSum128_254valPage02()
        {
            byte bytePos;
            byte[] buffer = new byte[128];
            int sum = 0;
            msaManager.I2CWrite(127, 0x02);

            for (int buffPos = 0; buffPos < 128; buffPos += 32)
            {
                msaManager.I2CRead(128 + buffPos).CopyTo(buffer, buffPos);
            }

            // Indices 0 to 126 sum addresses 128 to 254 of page 2, 127 bytes; the largest sum is
            // 127 × 255 = 32385, again four hex digits.
            for (bytePos = 0; bytePos < 127; bytePos++)
            {
                sum = sum + buffer[bytePos];
            }

            return sum.ToString("X4").Substring(2, 2);
        }
        #endregion

        #endregion

        #region Control Signals
        /// <summary>
        /// Control Signals selected rate change
        /// </summary>
        /// <param name="rate"></param>
        private void ControlSignal_OnRateChanged(I2CRate rate)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            // The rate changes while polling is paused, so no transfer from the monitoring thread
            // overlaps the change.
            msaManager.I2CConfig(rate);
            ResumeMonitor();
        }
        /// <summary>
        /// Control Signals refresh
        /// </summary>
        /// <param name="name"></param>
        private void ControlSignal_OnSignalRefreshed(string name)
        {
            // Opening the tab refreshes too, so without a device this returns quietly.
            if (!msaManager.IsConnected()) { return; }
            PauseMonitor();
            // DeviceId picks the pin layout: 0 reads port 2 and 1 reads port 1, each with its own
            // bit masks, and any other value leaves the sliders as they are. The name is the
            // button that asked: "btn_getOSFP_RW" reads the pins that
            // ControlSignal_OnSignalChanged can set, "btn_getOSFP_R" the others.
            switch (msaManager.DeviceId)
            {
                case 0: //OSFP =========================================================
                    int csPortValues;
                    switch (name)
                    {
                        case "btn_getOSFP_RW":
                            // Port 2 masks: 4 drives s_rstn, 8 s_lpWn and 2 s_modSelL. A port
                            // value of 0x0C, for example, shows rstn 1, lpWn 1 and modSelL 0.
                            csPortValues = msaManager.GetPort(2);
                            if ((csPortValues & 4) == 4)
                            {
                                controlSignal.s_rstn.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_rstn.Value = 0;
                            }
                            if ((csPortValues & 8) == 8)
                            {
                                controlSignal.s_lpWn.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_lpWn.Value = 0;
                            }
                            if ((csPortValues & 2) == 2)
                            {
                                controlSignal.s_modSelL.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_modSelL.Value = 0;
                            }
                            break;

                        case "btn_getOSFP_R":
                            csPortValues = msaManager.GetPort(2);
                            // Mask 16 on port 2 gives s_int; presence comes from mask 32768, bit
                            // 15, of GetPortExtend(1) instead of the port value.
                            if ((csPortValues & 16) == 16)
                            {
                                controlSignal.s_int.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_int.Value = 0;
                            }
                            if ((msaManager.GetPortExtend(1) & 32768) == 32768)
                            {
                                controlSignal.s_prsn.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_prsn.Value = 0;
                            }
                            break;
                    }
                    break;
                case 1: //QSFP-DD ======================================================
                    switch (name)
                    {
                        case "btn_getOSFP_RW":
                            // Port 1 masks for DeviceId 1: 512 drives s_rstn and 2048 s_lpWn;
                            // s_modSelL is left as it is.
                            csPortValues = msaManager.GetPort(1);
                            if ((csPortValues & 512) == 512)
                            {
                                controlSignal.s_rstn.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_rstn.Value = 0;
                            }
                            if ((csPortValues & 2048) == 2048)
                            {
                                controlSignal.s_lpWn.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_lpWn.Value = 0;
                            }

                            break;

                        case "btn_getOSFP_R":
                            // Mask 256 gives s_int and 1024 s_prsn, both from the same port 1
                            // read.
                            csPortValues = msaManager.GetPort(1);
                            if ((csPortValues & 256) == 256)
                            {
                                controlSignal.s_int.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_int.Value = 0;
                            }
                            if ((csPortValues & 1024) == 1024)
                            {
                                controlSignal.s_prsn.Value = 1;
                            }
                            else
                            {
                                controlSignal.s_prsn.Value = 0;
                            }
                            break;
                    }
                    break;
            }
            ResumeMonitor();
        }
        /// <summary>
        /// Control Signals change
        /// </summary>
        /// <param name="name"></param>
        private void ControlSignal_OnSignalChanged(string name)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            switch (msaManager.DeviceId)
            {
                case 0: //OSFP =========================================================
                    // Read-modify-write: the current port value is read, the bit of the named
                    // slider is changed, and the whole value is written back, so the other pins
                    // keep their state. A name that matches no case writes the value back
                    // unchanged.
                    int tmpPortsValue = msaManager.GetPort(2);

                    switch (name)
                    {
                        case "s_lpWn":
                            // 0xF7 clears the bit of value 8; being an 8-bit mask it also zeroes
                            // every bit above bit 7. Example: 0x0E with s_lpWn at 0 becomes 0x06,
                            // and with s_lpWn at 1 stays 0x0E.
                            if (controlSignal.s_lpWn.Value == 0) { tmpPortsValue &= 0xF7; }
                            else { tmpPortsValue |= 8; }
                            break;

                        case "s_rstn":
                            if (controlSignal.s_rstn.Value == 0) { tmpPortsValue &= 0xFB; }
                            else { tmpPortsValue |= 4; }
                            break;

                        case "s_modSelL":
                            if (controlSignal.s_modSelL.Value == 0) { tmpPortsValue &= 0xFD; }
                            else { tmpPortsValue |= 2; }
                            break;
                    }
                    msaManager.SetPort(2, tmpPortsValue);
                    break;

                case 1: //QSFP-DD ======================================================
                    // DeviceId 1 uses 16-bit masks on port 1: 0xF7FF clears 2048 for s_lpWn and
                    // 0xFDFF clears 512 for s_rstn, and the OR sets the same bits.
                    int tmpPortsValue1 = msaManager.GetPort(1);

                    switch (name)
                    {
                        case "s_lpWn":
                            if (controlSignal.s_lpWn.Value == 0) { tmpPortsValue1 &= 0xF7FF; }
                            else { tmpPortsValue1 |= 2048; }
                            break;

                        case "s_rstn":
                            if (controlSignal.s_rstn.Value == 0) { tmpPortsValue1 &= 0xFDFF; }
                            else { tmpPortsValue1 |= 512; }
                            break;
                    }
                    msaManager.SetPort(1, tmpPortsValue1);
                    break;
            }
            ResumeMonitor();
        }
        #endregion

        #region I2C RW
        /// <summary>
        /// I2C refresh
        /// </summary>
        /// <param name="address"></param>
        private void I2cRW_OnRefreshTriggered(byte address)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            // Values above 3 leave the page radio buttons unchanged.
            switch (msaManager.I2CRead(address)[0])
            {
                case 0: i2cRW.rb_UpperPage00.IsChecked = true; break;
                case 1: i2cRW.rb_UpperPage01.IsChecked = true; break;
                case 2: i2cRW.rb_UpperPage02.IsChecked = true; break;
                case 3: i2cRW.rb_UpperPage03.IsChecked = true; break;
            }

            ResumeMonitor();
        }

        /// <summary>
        /// I2C write multiple
        /// </summary>
        /// <param name="isSequential"></param>
        private void I2cRW_OnMultiWriteTriggered(bool isSequential)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            // The page chosen on the I2C tab is selected once, before any row, and applies to
            // every address in the table.
            msaManager.I2CWrite(127, MemPage);

            try
            {
                if (isSequential)
                {
                    var singleByteArray = new List<byte>();

                    // Sequential mode uses only the first row's address and sends all row values
                    // as one block from there, whatever the later rows list: rows for 20, 21 and
                    // 30 holding 01, 02, 03 write them to 20, 21 and 22.
                    int startAddress = Convert.ToInt32(i2cRW.msaTableMultiRW.Rows[0][0]);

                    for (int j = 0; j < i2cRW.msaTableMultiRW.Rows.Count; j++)
                    {
                        singleByteArray.Add(Byte.Parse(i2cRW.msaTableMultiRW.Rows[j][1].ToString(), System.Globalization.NumberStyles.HexNumber));
                    }
                    msaManager.I2CSequentialWrite(startAddress, singleByteArray.ToArray());
                    System.Threading.Thread.Sleep(10);
                }
                else
                {
                    byte tmpByte = 0;
                    int tmpAddress = 0;

                    // Row by row, each value goes to its own row's address with 10 ms between
                    // writes. A bad value throws FormatException at that row after the earlier
                    // rows are written; in sequential mode all parsing happens before the single
                    // write, so nothing is sent.
                    for (int i = 0; i < i2cRW.msaTableMultiRW.Rows.Count; i++)
                    {
                        tmpAddress = Convert.ToInt32(i2cRW.msaTableMultiRW.Rows[i][0]);
                        tmpByte = Byte.Parse(i2cRW.msaTableMultiRW.Rows[i][1].ToString(), System.Globalization.NumberStyles.HexNumber);
                        msaManager.I2CWrite(tmpAddress, tmpByte);
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }
            catch (FormatException)
            {
                MessageBox.Show("Please validate your input value.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                ResumeMonitor();
            }
            catch (ArgumentOutOfRangeException)
            {
                ResumeMonitor();
            }
            catch (IndexOutOfRangeException)
            {
                ResumeMonitor();
            }
            ResumeMonitor();
        }

        /// <summary>
        /// I2C read multiple
        /// </summary>
        /// <param name="address"></param>
        private void I2cRW_OnMultiReadTriggered(byte[] address)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            // address[0] is the first and address[1] the last address, both included, and a start
            // above the end is refused; 120 to 130 reads 11 bytes.
            int subtraction = address[1] - address[0];
            if (subtraction < 0 || subtraction > 256)
            {
                MessageBox.Show("Error: Address Required (0 to 255)"); ResumeMonitor(); return;
            }
            // The old rows are cleared only after the range check, so a refused range keeps the
            // previous results on screen.
            i2cRW.msaTableMultiRW.Rows.Clear();
            for (int i = 0; i <= (subtraction); i++)
            {
                var selectedAddress = (address[0] + i) % 256;
                // The page is written again before every byte, then one byte at the computed
                // address is used from the read.
                msaManager.I2CWrite(127, MemPage);
                var singleByteArray = msaManager.I2CRead(selectedAddress);
                // Each row holds the address, the hex byte, eight binary digits and the character:
                // 0x41 gives "41", "01000001" and 'A'.
                i2cRW.msaTableMultiRW.Rows.Add(new object[] {
                    selectedAddress,
                    (singleByteArray[0]).ToString("X2"),
                    Convert.ToString(singleByteArray[0], 2).PadLeft(8, '0'),
                    Convert.ToChar(singleByteArray[0])
                });
            }
            i2cRW.msaGridMultiRW.DataSource = i2cRW.msaTableMultiRW.Copy();
            ResumeMonitor();
        }

        /// <summary>
        /// I2C write event
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        private void I2cRW_OnWriteTriggered(byte address, byte value)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            // The tab's page is selected right before the write, since polling leaves page 11h
            // selected and other handlers leave their own.
            msaManager.I2CWrite(127, MemPage);
            msaManager.I2CWrite(address, value);
            ResumeMonitor();
        }
        /// <summary>
        /// I2C read
        /// </summary>
        /// <param name="address"></param>
        private void I2cRW_OnReadTriggered(byte address)
        {
            if (!msaManager.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning); return;
            }
            PauseMonitor();
            msaManager.I2CWrite(127, MemPage);
            // Selects the tab's page, then reads one byte between two 100 ms pauses and shows it
            // as hex, binary and character.
            System.Threading.Thread.Sleep(100);
            var singleByteArray = msaManager.I2CRead(address);

            System.Threading.Thread.Sleep(100);
            i2cRW.tb_SingleByteHexadecimal.Text = (singleByteArray[0]).ToString("X2");
            // hex2binary drops leading zeros, so PadLeft restores eight digits: "0A" gives "1010",
            // shown as "00001010".
            i2cRW.tb_SingleByteMEmoryContentbinary.Text = hex2binary(i2cRW.tb_SingleByteHexadecimal.Text).PadLeft(8, '0');
            Int32 temp32 = StringIntoValue(i2cRW.tb_SingleByteHexadecimal.Text);
            // Convert.ToChar turns the value 0–255 into the character with that code.
            i2cRW.tb_SingleByteASCII.Text = Convert.ToChar(temp32).ToString();
            ResumeMonitor();
        }

        #region Other I2C Functions
        /// <summary>
        /// Parses base-16 text and returns base-2 digits without leading zeros: "FF" gives
        /// "11111111". Text that is not hex throws FormatException.
        /// </summary>
        public string hex2binary(string hexvalue)
        {
            return Convert.ToString(Convert.ToInt32(hexvalue, 16), 2);
        }
        /// <summary>
        /// Parses hex text into an int: "1F" gives 31.
        /// </summary>
        public int StringIntoValue(string textvalue)
        {
            var intVal = Int32.Parse(textvalue, System.Globalization.NumberStyles.HexNumber);
            return intVal;
        }
        #endregion
        /// <summary>
        /// Memory page change
        /// </summary>
        /// <param name="page"></param>
        private void I2cRW_OnMemoryPageChange(byte memPage)
        {
            // Only stores the choice; nothing is sent until a read or write handler writes MemPage
            // to register 127.
            MemPage = memPage;
        }
        #endregion
        #endregion

        #region Windows Form Events
        /**** Fenlato Image About Us ****/
        /// <summary>
        /// Click event for Fenlato Image to open About Us
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void beltetecImage_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each click opens a new, modeless AboutUs window.
            AboutUs buildinfo = new AboutUs();
            buildinfo.Show();
        }
        /// <summary>
        /// Change UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboDeviceType_DropDownClosed(object sender, EventArgs e)
        {
            // Index 1 hides the s_modSelL slider and its label and renames three pin labels; only
            // index 0 sets the presence label. The labels follow the selection when the drop-down
            // closes, not on every selection change.
            if (comboDeviceType.SelectedIndex == 1) //QD
            {
                controlSignal.s_modSelL.Visibility = Visibility.Hidden;
                controlSignal.l_modSelL.Visibility = Visibility.Hidden;
                controlSignal.l_lpWn.Content = "LPWn";
                controlSignal.l_rstn.Content = "RSTn";
                controlSignal.l_int.Content = "INTn";
            }
            else if (comboDeviceType.SelectedIndex == 0) //OSFP
            {
                controlSignal.s_modSelL.Visibility = Visibility.Visible;
                controlSignal.l_modSelL.Visibility = Visibility.Visible;
                controlSignal.l_lpWn.Content = "LPMode";
                controlSignal.l_rstn.Content = "ResetL";
                controlSignal.l_int.Content = "IntL";
                controlSignal.l_prsn.Content = "ModPrsL";
            }
        }
        /// <summary>
        /// Selected device instance
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboDeviceInstance_DropDownClosed(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the list closes with nothing chosen, and then the current
            // manager is kept.
            if (comboDeviceInstance.SelectedIndex > -1)
            {
                btnInitialize.IsEnabled = true;
                // A connected manager is disconnected before it is replaced, as the Disconnect
                // button does, so its device is released.
                if (msaManager.IsConnected() && msaManager.Disconnect())
                {
                    elps_connection.Fill = System.Windows.Media.Brushes.Red;
                    btnInitialize.Content = "Initialize";
                    enableMonitor = false;
                }
                // The device type index is cast straight to DEVICETYPE, so the combo order must
                // stay OSFP then QSFP-DD.
                msaManager = new MSAManager((DEVICETYPE)comboDeviceType.SelectedIndex, (ushort)comboDeviceInstance.SelectedValue);
            }
        }
        /// <summary>
        /// Initialize button event handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInitialize_Click(object sender, RoutedEventArgs e)
        {
            // An instance is needed before Connect can target a board.
            if (comboDeviceInstance.SelectedIndex < 0)
            {
                MessageBox.Show("Please select a USB instance.", "MXPM70", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                // The button stays disabled during the connect or disconnect and is enabled again
                // on both the normal and the exception path.
                btnInitialize.IsEnabled = false;
                // One button both connects, while the manager is disconnected, and disconnects,
                // while it is connected; its label switches to match.
                if (!msaManager.IsConnected())
                {
                    if (msaManager.Connect())
                    {
                        elps_connection.Fill = System.Windows.Media.Brushes.LimeGreen;
                        FWInfo fwModule = new FWInfo();
                        //Ping
                        msaManager.Ping(ref fwModule);
                        //Firmware version
                        if (fwModule.FWRev == 18)
                        {
                            // Ping fills the firmware record; revision 18 shows the cb_i2cRate18
                            // choice and 17 the cb_i2cRate17 one. Any other revision leaves both
                            // as they were.
                            controlSignal.cb_i2cRate17.Visibility = Visibility.Hidden;
                            controlSignal.cb_i2cRate18.Visibility = Visibility.Visible;
                        }
                        else if (fwModule.FWRev == 17)
                        {
                            controlSignal.cb_i2cRate17.Visibility = Visibility.Visible;
                            controlSignal.cb_i2cRate18.Visibility = Visibility.Hidden;
                        }
                        // The ResetL bit is set in the port layout of the device: 0x04 on port 2
                        // for DeviceId 0, 0x0200 on port 1 for DeviceId 1, the same masks
                        // ControlSignal_OnSignalChanged uses for s_rstn.
                        switch (msaManager.DeviceId)
                        {
                            case 0:
                                int csPortValues0 = msaManager.GetPort(2);
                                csPortValues0 |= 0x04;//ResetL  
                                msaManager.SetPort(2, csPortValues0);
                                break;

                            case 1:
                                int csPortValues1 = msaManager.GetPort(1);
                                csPortValues1 |= 0x0200;//ResetL  
                                msaManager.SetPort(1, csPortValues1);
                                break;
                        }
                        // 12 is the sum of masks 8 and 4, the s_lpWn and s_rstn bits of the
                        // DeviceId 0 layout; this call replaces the whole port 2 value and runs
                        // for either DeviceId.
                        msaManager.SetPort(2, 12); //ResetL = 1 , LPMode = 1
                        // Power and the I2C rate are set before polling is enabled, so the first
                        // poll runs with them in place.
                        msaManager.SetPower(1);
                        msaManager.I2CConfig(I2CRate.I2C_100K);

                        btnInitialize.Content = "Disconnect";
                        //Monitor Thread
                        enableMonitor = true;
                        // The monitoring thread is started once. After a reconnect the running one
                        // goes on, and its stale idle acknowledgement is cleared as on any resume.
                        ResumeMonitor();
                        if (monitorThread == null)
                        {
                            // The thread is created with default settings, so it is a foreground
                            // thread; Window_Closed aborts it.
                            monitorThread = new System.Threading.Thread(() => Monitoring());
                            monitorThread.Start();
                        }
                    }
                    else
                    {
                        // A failed Connect leaves the label and LED as they were; the button is
                        // enabled again below.
                        enableMonitor = false;
                    }
                }
                else if (msaManager.Disconnect())
                {
                    elps_connection.Fill = System.Windows.Media.Brushes.Red;
                    btnInitialize.Content = "Initialize";
                    enableMonitor = false;
                }
                btnInitialize.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // A failing device call is shown, and the button is enabled again.
                btnInitialize.IsEnabled = true;
                MessageBox.Show(ex.Message, "MXPM70", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Dropdown for device instances
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboDeviceInstance_DropDownOpened(object sender, EventArgs e)
        {
            // The 32-entry buffer bounds how many instance IDs EnumerateDevices can report; the
            // returned count says how many are used. With no device type selected the count stays
            // 0.
            ushort[] instanceIds = new ushort[32]; int inCmisCount = 0;
            if (comboDeviceType.SelectedIndex > -1) { inCmisCount = CMISAPIWrapper.EnumerateDevices((DEVICETYPE)comboDeviceType.SelectedIndex, instanceIds); }

            // The list is rebuilt only when the count differs from the last enumeration, so IDs
            // that change at the same count keep the old entries. Selecting index 0 only picks the
            // first instance; the manager for it is created in comboDeviceInstance_DropDownClosed.
            if (deviceCount != (ushort)inCmisCount)
            {
                deviceCount = (ushort)inCmisCount;
                comboDeviceInstance.Items.Clear();
                for (int k = 0; k < deviceCount; k++)
                {
                    comboDeviceInstance.Items.Add(instanceIds[k]);
                }
                // isDetectHwDone becomes true only when at least one instance was found.
                isDetectHwDone = !(deviceCount <= 0);
                comboDeviceInstance.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Dropdown for device instances when window is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ushort[] instanceIds = new ushort[32];
            // At load the enumeration asks for DEVICETYPE.QDD, the same type the constructor's
            // manager uses, whatever the device type combo shows.
            int inCmisCount = CMISAPIWrapper.EnumerateDevices(DEVICETYPE.QDD, instanceIds);

            if (deviceCount != (ushort)inCmisCount)
            {
                deviceCount = (ushort)inCmisCount;
                comboDeviceInstance.Items.Clear();
                for (int k = 0; k < deviceCount; k++)
                {
                    comboDeviceInstance.Items.Add(instanceIds[k]);
                }
                isDetectHwDone = !(deviceCount <= 0);
                comboDeviceInstance.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Tab Change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles up from selectors inside the
            // tabs, such as combo boxes and grids; comparing OriginalSource keeps only changes of
            // the tab control itself.
            if (e.OriginalSource != mainTabControl) { return; }
            if (tabItemCtrlSignal.IsSelected)
            {
                ControlSignal_OnSignalRefreshed("btn_getOSFP_RW");
                ControlSignal_OnSignalRefreshed("btn_getOSFP_R");
            }
            // Opening the load and save tab reads the whole table and the checksum pages; without
            // a device this shows the connect warning, unlike the control signal refresh above.
            if (tabItemLoadSave.IsSelected) { MsaTable_OnRefreshTriggered(); }
        }

        /// <summary>
        /// Cleanup before closing window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Abort stops the polling loop, which has no exit of its own. The empty catch
                // absorbs any exception, including the one raised when monitorThread is still null
                // because no connection was ever made.
                monitorThread.Abort();
            }
            catch { }
            // The device is disconnected only if a manager exists and reports a connection.
            if (msaManager != null && msaManager.IsConnected()) { msaManager.Disconnect(); }
        }
        #endregion
    }
}
