/*
 * Drives an access-control panel through the native plcommpro.dll library and adapts it to the
 * DeviceConnection base class. A single native handle h is opened by ConnectEthernet and cleared
 * by Disconnect. It is passed to every other native call, and a negative return code is treated as
 * failure throughout. A 10-second timer calls proccessRtLog, which reads live events and raises
 * UserVerify and InbioEventTriggerReceived; many device operations stop that timer first and
 * restart it when done. User, authorization, holiday, timezone and template records from the Set*
 * methods and from InbioData are queued in lists and only written when SendInbioInformation
 * flushes them. Read methods fetch whole device tables as comma-separated text and parse it into
 * DataTables.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using DeviceConnections;
using AccessUtils;

namespace ZKInBioConnector
{
    /// <summary>
    /// Also drives C3 panels: when _isC3 is set, the templatev10 table is skipped in the clearing,
    /// deleting, template-reading and flushing paths.
    /// </summary>
    public class ZKInBioConnector : DeviceConnections.DeviceConnection
    {
        /// <summary>
        /// Opens a connection from a parameter string. The code treats IntPtr.Zero as failure and
        /// any other value as the handle for all later calls.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern IntPtr Connect(string Parameters);

        [DllImport("plcommpro.dll")]
        public static extern Int32 PullLastError();

        /// <summary>
        /// Fills the buffer with pending real-time events as text. Passing buffer[0] by reference
        /// gives the native side a pointer to the array start, and it may write up to buffersize
        /// bytes.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern Int32 GetRTLog(IntPtr h, ref Byte buffer, Int32 buffersize);

        [DllImport("plcommpro.dll")]
        public static extern void Disconnect(IntPtr h);

        /// <summary>
        /// Performs a device action selected by operationid. The code uses 1 with a door number to
        /// unlock a door and 3 with zero parameters to restart.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern Int32 ControlDevice(IntPtr h, Int32 operationid, Int32 param1, Int32 param2, Int32 param3, Int32 param4, string options);

        /// <summary>
        /// Deletes rows of tablename that match the data filter. An empty filter is used by
        /// ClearAllData to empty a whole table.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern Int32 DeleteDeviceData(IntPtr h, string tablename, string data, string options);

        [DllImport("plcommpro.dll")]
        public static extern Int32 SetDeviceParam(IntPtr h, string itemvalues);

        /// <summary>
        /// Reads rows of tablename as text into the buffer: a line of field names, then one
        /// comma-separated record per line. filter holds tab-separated Field=value conditions, and
        /// a negative return means failure.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern Int32 GetDeviceData(IntPtr h, ref Byte buffer, Int32 buffersize, string tablename, string filename, string filter, string options);

        /// <summary>
        /// Writes records given as tab-separated Field=value pairs. SendInbioInformation sends
        /// several records in one call by joining them with \r\n.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern Int32 SetDeviceData(IntPtr h, string tablename, string data, string options);

        /// <summary>
        /// Native handle shared by all device calls; IntPtr.Zero means not connected.
        /// ConnectEthernet opens a new connection only while h is zero, so h must be reset, as
        /// Disconnect does, before a reconnect can take effect.
        /// </summary>
        IntPtr h = IntPtr.Zero;
        /// <summary>
        /// Poll timer for proccessRtLog. It is switched only by StartRealTimeReads and
        /// StopRealTimeReads (both gated by the InbioTimer setting) and by its own Elapsed handler.
        /// </summary>
        System.Timers.Timer realTime = new System.Timers.Timer();

        /// <summary>
        /// Write queues, one per device table. Each entry is one record of tab-separated
        /// Field=value pairs. The PerformSet*, SetUser*, SetTimeZone, SetTZInfo and InbioData type
        /// 1 methods add entries, and SendInbioInformation empties the queues. ArrayList is not
        /// synchronized.
        /// </summary>
        ArrayList listUser = new ArrayList();
        ArrayList listUserAuthorize = new ArrayList();
        /// <summary>
        /// Filled only through InbioData with tableName "holiday".
        /// </summary>
        ArrayList listHoliday = new ArrayList();
        ArrayList listTimezone = new ArrayList();
        ArrayList listTemplatev10 = new ArrayList();


        /// <summary>
        /// Passes every argument except isC3 to the base class and prepares the poll timer in a
        /// disabled state.
        /// </summary>
        public ZKInBioConnector(string idDevice, string name, string location, int password, string ip, int port, bool enable, int machineNumber, string communicationPassword, bool isC3, bool timeDevice, bool accessDevice, bool deleteMovimentsAfterImport, int inbioEventTrigger, bool isIntegrated, bool needCardConversion, bool needSentTwoCards, int numberToAddTwoCards)
            : base(idDevice, name, location, password, ip, port, enable, machineNumber, communicationPassword, timeDevice, accessDevice, deleteMovimentsAfterImport, inbioEventTrigger, isIntegrated, needCardConversion, needSentTwoCards, numberToAddTwoCards)
        {
            // Ticks every 10 000 ms. The timer starts disabled, so nothing polls until
            // StartRealTimeReads runs with InbioTimer true.
            realTime.Interval = 10000;
            realTime.Elapsed += new System.Timers.ElapsedEventHandler(RealTime_Elapsed);
            realTime.Enabled = false;
            // _isC3 selects the device type pair below and later changes which tables are touched.
            _isC3 = isC3;

            if (isC3)
            {
                _deviceType = DevicesType.ZKInBioC3;
                _timeTrackDeviceType = TimeTrackDevicesType.InbioC3;
            }
            else
            {
                _deviceType = DevicesType.ZKInBio;
                _timeTrackDeviceType = TimeTrackDevicesType.InbioC4;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. Disabling the timer during
        /// the poll keeps a slow GetRTLog from overlapping with the next tick.
        /// </summary>
        void RealTime_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            realTime.Enabled = false;
            proccessRtLog();
            realTime.Enabled = true;
        }

        /// <summary>
        /// These CtrlBioComm handlers have empty bodies. Device events reach the program through
        /// proccessRtLog instead.
        /// </summary>
        public void CtrlBioComm_OnAlarm(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnAttTransaction(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnConnected(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnDeleteTemplate(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnDisConnected(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnDoor(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnEMData(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnEmptyCard(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnEnrollFinger(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnFinger(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnFingerFeature(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnHIDNum(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnKeyPress(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnNewUser(object sender, EventArgs e)
        {

        }

        public void CtrlBioComm_OnVerify(object sender, EventArgs e)
        {
          
        }

        public void CtrlBioComm_OnWriteCard(object sender, EventArgs e)
        {

        }

        #region Base Envelopes

        /// <summary>
        /// Builds a TCP connection string from Ip and CommunicationPassword, with port 4370 and
        /// timeout 5000 written into the string. It then connects and, on success, starts polling.
        /// Only an exception counts as an error here: a zero handle just returns false.
        /// </summary>
        public override bool ConnectEthernet()
        {
            bool ret = false;

            try
            {

                String password = CommunicationPassword;
                String connstr = "protocol=TCP,ipaddress=" + Ip + ",port=4370" +
                                    ",timeout=5000,passwd=" + password + "";

                // Connect is called only while h is zero. On a live connection this method skips
                // connecting, restarts polling and returns true.
                if (IntPtr.Zero == h)
                {
                    h = Connect(connstr);
                }

                System.Threading.Thread.Sleep(100);

                // Failure stops polling and success starts it (when InbioTimer is true). Because
                // of this, every reconnect-retry path elsewhere calls StopRealTimeReads right
                // after ConnectEthernet, so polling stays off for the rest of that operation.
                if (IntPtr.Zero == h)
                {
                    _connected = false;
                    ret = false;
                    StopRealTimeReads();
                }
                else
                {
                    StartRealTimeReads();

                    _connected = true;
                    ret = true;
                }
                return ret;
            }
            catch (Exception)
            {
                // Reached only through an exception. A zero handle from Connect returns false
                // without setting _lastError or raising ErrorConnectingDevice.
                _lastError = LastError.UnableToConnect;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        public override string getDoorName()
        {
            return "";
        }

        /// <summary>
        /// Performs one poll, the same work as a timer tick, but leaves the timer state alone.
        /// </summary>
        void realTime_Tick(object sender, EventArgs e)
        {
            proccessRtLog();
        }

        /// <summary>
        /// Reads the pending real-time events once and raises events for them. The 256-byte buffer
        /// is decoded with the system default code page, split into lines on '\r' and into fields
        /// on ','. The fields are: 0 time, 1 pin, 3 verify format, 4 door, 5 event type, 6 in/out
        /// state. Parse errors are swallowed by the inner catch, which ends processing of that
        /// batch.
        /// </summary>
        private void proccessRtLog()
        {
            try
            {
                Int32 ret = 0;
                Int32 BUFFERSIZE = 256;

                Int32 enrollNumber = 0;
                Int32 doorId = 0;
                Int32 eventType = 0;
                Int32 inOutState = 0;
                string rtLogData = "";
                string[] arrayGlobal = null;
                string[] arrayLine = null;

                Byte[] buffer = new Byte[BUFFERSIZE];
                BUFFERSIZE = buffer.Length;

                DateTime verifyTime = new DateTime();

                if (IntPtr.Zero != h)
                {
                    try
                    {
                        try
                        {
                            ret = GetRTLog(h, ref buffer[0], BUFFERSIZE);
                        }
                        catch (Exception ex)
                        {
                            ret = -1;

                            LogMessage("GetRTLog - exception  ", ex);
                            LogMessage("GetRTLog - message  " + ex.Message);
                            LogMessage("GetRTLog - source  " + ex.Source);
                            LogMessage("GetRTLog - StackTrace  " + ex.StackTrace);
                        }

                        if (ret >= 0)
                        {
                            // Bytes past the written text stay zero and decode to '\0' characters
                            // in the last segment.
                            rtLogData = System.Text.Encoding.Default.GetString(buffer);

                            arrayGlobal = rtLogData.Split('\r');

                            foreach (string lineGlobal in arrayGlobal)
                            {
                                arrayLine = lineGlobal.Split(',');

                                // Needs more than two fields and a pin field that is not the
                                // literal text "0".
                                if (arrayLine.Length > 2 && arrayLine[1] != "0")
                                {
                                    verifyTime = Convert.ToDateTime(arrayLine[0]);
                                    enrollNumber = Convert.ToInt32(arrayLine[1]);
                                    string verifyEmpFormat = arrayLine[3];
                                    doorId = Convert.ToInt32(arrayLine[4]);
                                    eventType = Convert.ToInt32(arrayLine[5]);
                                    inOutState = Convert.ToInt32(arrayLine[6]);

                                    // A negative _inbioEventTrigger disables the trigger.
                                    // Otherwise any event on that door number fires
                                    // InbioEventTriggerReceived, whatever the pin. Example: with
                                    // trigger 2, a line with pin 57 on door 2 raises both this
                                    // event and UserVerify.
                                    if (_inbioEventTrigger >= 0 && doorId == _inbioEventTrigger)
                                    {
                                        LogMessage("Trigger event in all inbios in zone");
                                        InbioEventTriggerReceived(this, new DeviceConnections.InbioEventTriggerEventArgs(_idDevice, _name));
                                    }
                                    // Door 255 events are not reported as verifications. They can
                                    // still fire the trigger above if _inbioEventTrigger is 255.
                                    if (enrollNumber != 0 && doorId != 255)
                                    {
                                        UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, enrollNumber, inOutState, verifyTime, eventType, "-1", verifyEmpFormat, -1, doorId));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage("", ex);
            }
        }

        /// <summary>
        /// Probes the link by reading the real-time log. A non-negative result counts as connected
        /// and any exception as disconnected. The text returned by GetRTLog is not parsed or
        /// dispatched here.
        /// </summary>
        public override bool CheckConnection()
        {
            bool ret = false;
            Int32 BUFFERSIZE = 256;

            Byte[] buffer = new Byte[BUFFERSIZE];
            try
            {
                if (GetRTLog(h, ref buffer[0], BUFFERSIZE) >= 0)
                {
                    ret = true;
                }
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// Unlike CheckConnection, this method does not catch exceptions from GetRTLog; they reach
        /// the caller.
        /// </summary>
        public bool CheckConnect()
        {
            bool ret = true;
            Int32 BUFFERSIZE = 256;

            Byte[] buffer = new Byte[BUFFERSIZE];
            if (GetRTLog(h, ref buffer[0], BUFFERSIZE) >= 0)
            {
                ret = true;
            }
            System.Threading.Thread.Sleep(100);

            return ret;
        }

        /// <summary>
        /// There is no serial connection path. The method always raises ErrorConnectingDevice with
        /// UnableToUploadEnrollData and returns false.
        /// </summary>
        public override bool ConnectCOM()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        /// <summary>
        /// Stops polling before the handle is released, then zeroes h so the next ConnectEthernet
        /// opens a fresh connection. When already disconnected it returns false without raising an
        /// error event.
        /// </summary>
        public override bool Disconnect()
        {
            try
            {
                if (IntPtr.Zero != h)
                {
                    StopRealTimeReads();

                    System.Threading.Thread.Sleep(100);

                    Disconnect(h);

                    h = IntPtr.Zero;

                    System.Threading.Thread.Sleep(100);

                    _connected = false;

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                _lastError = LastError.UnableToDisconnect;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }


        /// <summary>
        /// Returns false without contacting the device.
        /// </summary>
        public override bool EnableDevice(bool enable)
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToSetEnabledState;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Sends ControlDevice operation 3 with zero parameters and leaves the poll timer as it is.
        /// A negative result returns false without an error event.
        /// </summary>
        public override bool Restart()
        {
            try
            {
                if (ControlDevice(h, 3, 0, 0, 0, 0, "") >= 0)
                {
                    System.Threading.Thread.Sleep(100);
                    return true;
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                    return false;
                }
            }
            catch
            {
                _lastError = LastError.UnableToRestart;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Reports success without contacting the device.
        /// </summary>
        public override bool ClearAdministrators()
        {
            try
            {
                return true;
            }
            catch
            {
                _lastError = LastError.UnableToClearAdmin;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Opens a door through ControlDevice operation 1 with the door number, 1 and the delay. If
        /// the first call returns negative, it disconnects, reconnects and retries once. Polling is
        /// paused for the whole call and restarted on every exit, including the catch.
        /// </summary>
        public override bool UnlockDoor(int delay, int doorNumber)
        {
            try
            {
                StopRealTimeReads();

                //maximum value to inbio is 254, but 255 diferent to zk
                if (delay > 254 && delay != 255)
                {
                    delay = 254;
                }

                LogMessage(string.Format("Will try to open door {0}, delay {1}, device {2}", doorNumber, delay, _name));

                if (ControlDevice(h, 1, doorNumber, 1, delay, 0, "") >= 0)
                {
                    System.Threading.Thread.Sleep(100);
                    StartRealTimeReads();
                    LogMessage(string.Format("Door {0} open with success", doorNumber));
                    return true;
                }
                else
                {
                    LogMessage("Door open failed first time, try again, " + _name);
                    System.Threading.Thread.Sleep(100);

                    // Disconnect zeroes h, so ConnectEthernet opens a new handle instead of
                    // reusing the one that failed.
                    this.Disconnect();
                    System.Threading.Thread.Sleep(2000);

                    ConnectEthernet();
                    // ConnectEthernet restarts polling on success, so polling is paused again
                    // before the retry.
                    StopRealTimeReads();

                    System.Threading.Thread.Sleep(2000);
                    if (ControlDevice(h, 1, doorNumber, 1, delay, 0, "") >= 0)
                    {
                        System.Threading.Thread.Sleep(100);
                        LogMessage("Door open with success second try");
                        StartRealTimeReads();
                        return true;
                    }
                    else
                    {
                        LogMessage("Door open failed second time");
                        StartRealTimeReads();
                        return false;
                    }
                }

            }
            catch
            {
                // In case of errors, return to realtime reads
                StartRealTimeReads();

                _lastError = LastError.OpeningGate;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        /// <summary>
        /// Deletes every transaction record with the filter "*". byPeriod, startDate and endDate
        /// are not applied, so the whole log is cleared. Polling is paused during the call.
        /// </summary>
        public override bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            bool retorno = true;
            StopRealTimeReads();

            try
            {
                if (DeleteDeviceData(h, "transaction", "*", "") >= 0)
                    retorno = true;
                else
                    retorno = false;

                System.Threading.Thread.Sleep(100);
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToClearLog;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }

            StartRealTimeReads();

            return retorno;
        }

        /// <summary>
        /// Empties nine device tables with an empty filter, or eight on C3, which skips
        /// templatev10. The return codes are summed, and the result is true when the sum is
        /// non-negative. Example: eight zeros give 0 and true; a single -1 among zeros gives -1 and
        /// false.
        /// </summary>
        public override bool ClearAllData()
        {
            try
            {
                StopRealTimeReads();

                int ret = 0;

                ret = ret + DeleteDeviceData(h, "user", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "userauthorize", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "holiday", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "timezone", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "firstcard", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "multimcard", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "inoutfun", "", "");
                System.Threading.Thread.Sleep(100);

                ret = ret + DeleteDeviceData(h, "transaction", "", "");
                System.Threading.Thread.Sleep(100);

                if (!_isC3)
                {
                    ret = ret + DeleteDeviceData(h, "templatev10", "", "");
                    System.Threading.Thread.Sleep(100);
                }

                // Polling resumes before the result is judged, so it resumes even after a failed
                // delete.
                StartRealTimeReads();

                if (ret >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToClearData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Removes one pin from templatev10 (skipped on C3), then from userauthorize, then from
        /// user. In two-card mode it also removes the companion pin's userauthorize and user rows.
        /// Each delete gets up to two disconnect/reconnect retries, so up to three attempts.
        /// dwBackupNumber is not part of the filter, so all of that pin's templates are removed.
        /// </summary>
        public override bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber)
        {
            try
            {
                StopRealTimeReads();
                string tableName = "templatev10";
                // Single-pin filter, reused for each table until the two-card step rebuilds it for
                // the shifted pin.
                string devdatfilter = "Pin=" + dwEnrollnumber;
                string options = "";

                LogMessage("delete from device " + _name + " dwEnrollnumber: " + dwEnrollnumber);

                int tentativa = 0;
                int ret = 0;
                bool deleted = true;

                if (!_isC3)
                {
                    LogMessage("delete from " + tableName + " devdatfilter " + devdatfilter);

                    ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                    LogMessage("result: " + ret);

                    // tentativa counts retries for the current table and is reset to zero before
                    // the next table starts.
                    while (ret < 0 && tentativa < 2)
                    {
                        tentativa++;
                        System.Threading.Thread.Sleep(100);

                        this.Disconnect();
                        System.Threading.Thread.Sleep(2000);

                        ConnectEthernet();
                        StopRealTimeReads();

                        System.Threading.Thread.Sleep(2000);

                        ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                    }

                    // deleted can only go from true to false. One failing table makes the call
                    // return false, while the later tables are still attempted.
                    deleted = deleted && ret >= 0;
                    System.Threading.Thread.Sleep(100);
                }

                tentativa = 0;

                tableName = "userauthorize";

                LogMessage("delete from " + tableName + " devdatfilter " + devdatfilter);

                ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                LogMessage("result: " + ret);

                while (ret < 0 && tentativa < 2)
                {
                    tentativa++;
                    System.Threading.Thread.Sleep(100);

                    this.Disconnect();
                    System.Threading.Thread.Sleep(2000);

                    ConnectEthernet();
                    StopRealTimeReads();

                    System.Threading.Thread.Sleep(2000);

                    ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                }

                deleted = deleted && ret >= 0;
                System.Threading.Thread.Sleep(100);

                tentativa = 0;

                tableName = "user";

                LogMessage("delete from " + tableName + " devdatfilter " + devdatfilter);
  
                ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                LogMessage("result: " + ret);

                while (ret < 0 && tentativa < 2)
                {
                    tentativa++;
                    System.Threading.Thread.Sleep(100);

                    this.Disconnect();
                    System.Threading.Thread.Sleep(2000);

                    ConnectEthernet();
                    StopRealTimeReads();

                    System.Threading.Thread.Sleep(2000);

                    ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                }

                deleted = deleted && ret >= 0;
                System.Threading.Thread.Sleep(100);

                tentativa = 0;

                // Exceptions in the two-card step are swallowed here. The result then reflects
                // only the deletes completed before the exception.
                try
                {
                    if (NeedSentTwoCards && NumberToAddTwoCards > 0)
                    {
                        // The companion pin is pin + NumberToAddTwoCards and is handled only for
                        // base pins below that number. Example: with NumberToAddTwoCards 100000,
                        // deleting pin 42 also deletes pin 100042; pin 150000 gets no second pass.
                        if (dwEnrollnumber < NumberToAddTwoCards)
                        {
                            dwEnrollnumber = dwEnrollnumber + NumberToAddTwoCards;
                            devdatfilter = "Pin=" + dwEnrollnumber;

                            tentativa = 0;
                            tableName = "userauthorize";

                            LogMessage("delete from " + tableName + " devdatfilter " + devdatfilter);

                            ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                            LogMessage("result: " + ret);

                            while (ret < 0 && tentativa < 2)
                            {
                                tentativa++;
                                System.Threading.Thread.Sleep(100);

                                this.Disconnect();
                                System.Threading.Thread.Sleep(2000);

                                ConnectEthernet();
                                StopRealTimeReads();

                                System.Threading.Thread.Sleep(2000);

                                ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                            }

                            deleted = deleted && ret >= 0;
                            System.Threading.Thread.Sleep(100);

                            tentativa = 0;

                            tableName = "user";

                            LogMessage("delete from " + tableName + " devdatfilter " + devdatfilter);

                            ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                            LogMessage("result: " + ret);

                            while (ret < 0 && tentativa < 2)
                            {
                                tentativa++;
                                System.Threading.Thread.Sleep(100);

                                this.Disconnect();
                                System.Threading.Thread.Sleep(2000);

                                ConnectEthernet();
                                StopRealTimeReads();

                                System.Threading.Thread.Sleep(2000);

                                ret = DeleteDeviceData(h, tableName, devdatfilter, options);
                            }

                            deleted = deleted && ret >= 0;
                            System.Threading.Thread.Sleep(100);

                            tentativa = 0;
                        }
                    }
                }
                catch (Exception)
                {
                }

                StartRealTimeReads();

                if (deleted)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToClearEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }


        /// <summary>
        /// Sets the device clock from this computer's clock, optionally shifted to a target UTC
        /// offset. The time is packed into a seconds count and written as the DateTime parameter
        /// through setInbioParameters, which pauses polling around the write.
        /// </summary>
        public override bool SetDeviceTime(int timeZoneGMT)
        {
            try
            {
                DateTime serverTime = DateTime.Now;

                // Offsets outside -12..12 use the local time unchanged. Inside that range, the
                // time (truncated to whole seconds) is moved by timeZoneGMT minus the hours of the
                // local standard offset. Example: local standard +1 and timeZoneGMT -3 shift it by
                // -4 hours. BaseUtcOffset ignores daylight saving, and .Hours drops minutes, so a
                // +05:30 zone counts as 5.
                if (timeZoneGMT <= 12 && timeZoneGMT >= -12)
                {
                    TimeZoneInfo localZoneInfo = TimeZoneInfo.Local;
                    TimeSpan offset = localZoneInfo.BaseUtcOffset;

                    DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                    now = now.AddHours(timeZoneGMT - offset.Hours);

                    serverTime = now;
                }
                else
                {
                    serverTime = DateTime.Now;
                }

                // Packs the time with every month counted as 31 days and every year as 12 such
                // months, starting from 2000; GetGeneralLogData decodes it the same way. Example:
                // Year-2000 = 1, Month 2, Day 3, 04:05:06 gives (372 + 31 + 2) * 86400 + 245 * 60
                // + 6 = 35,006,706. Each year adds 32,140,800 in int arithmetic.
                int TimeSecond = ((serverTime.Year - 2000) * 12 * 31 + ((serverTime.Month - 1) * 31) + serverTime.Day - 1) * (24 * 60 * 60) + (serverTime.Hour * 60 + serverTime.Minute) * 60 + serverTime.Second;

                string value = "DateTime=" + TimeSecond;

                return setInbioParameters(value);
            }
            catch
            {
                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns false without contacting the device. StartIdentifyMode and StartEnroll below
        /// behave the same way.
        /// </summary>
        public override bool CancelOperation()
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToCanceOperation;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool StartIdentifyMode()
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToStartIdentifyMode;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool StartEnroll(int userId, int fingerID)
        {
            try
            {
                    return false;
            }
            catch
            {
                _lastError = LastError.UnableToStartEnroll;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Queues the template text through PerformSetEnrollData with an empty byte array. Nothing
        /// reaches the device until SendInbioInformation runs.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword)
        {
            return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, new byte[0]);
        }

        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {
            return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, templateBytes);
        }

        /// <summary>
        /// Returns false without contacting the device.
        /// </summary>
        public override bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length)
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Uses hasAccess true and an empty group. The record that PerformSetUserInfo queues
        /// carries only card, pin, password, group and the two times.
        /// </summary>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime)
        {
            return PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, true, "", startTime, endTime);
        }

        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime)
        {
            return PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, hasAccess, group, startTime, endTime);
        }

        /// <summary>
        /// Reads one user by pin from the user table and, on non-C3 devices, that pin's templatev10
        /// rows. It returns a one-row user table with a nested template table. If the user query
        /// fails, the table is empty. If the query succeeds but no record matches, the row still
        /// carries the requested pin with privilege -1, hasAccess false and an empty card.
        /// </summary>
        public override DataTable GetUserInfo(int dwEnrollNumber)
        {
            try
            {
                StopRealTimeReads();

                DataTable retorno = AccessUtils.AccessUtils.GenerateUserInformationTable();

                string name = string.Empty;
                string password = string.Empty;
                int privilege = -1;
                bool hasAccess = false;
                string cardnumber = string.Empty;

                // 10 MB receive buffer; the same size is used by every table read in this class.
                int BUFFERSIZE = 10 * 1024 * 1024;
                byte[] buffer = new byte[BUFFERSIZE];

                string tableName = "user";
                // This field order fixes the indexes used below: 0 CardNo, 1 Pin, 2 Password, and
                // 6 SuperAuthorize, which is stored as privilege.
                string fieldNames = "CardNo\tPin\tPassword\tGroup\tStartTime\tEndTime\tSuperAuthorize";
                string devdatfilter = "Pin="+dwEnrollNumber;
                string options = "";

                if (GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options) >= 0)
                {
                    System.Threading.Thread.Sleep(100);

                    DataTable table = AccessUtils.AccessUtils.GenerateFingerTable();

                    string userData = System.Text.Encoding.Default.GetString(buffer);

                    String[] array = userData.Split('\r');

                    foreach (string line in array)// Line is record                        
                    {
                        // Skips the header line, which contains "CardNo", and the trailing segment
                        // that holds the buffer's zero padding.
                        if (line.Contains("CardNo") || line.Contains("\0"))
                        {
                            continue;
                        }

                        String[] array2 = line.Split(',');

                        if (array2.Length < 7)
                        {
                            continue;
                        }

                        // Overwrites the requested pin with the one read back, so the returned row
                        // shows the device's value.
                        dwEnrollNumber = Convert.ToInt32(array2[1]);
                        privilege = Convert.ToInt32(array2[6]);
                        password = array2[2];
                        hasAccess = true;
                        cardnumber = array2[0].Trim();

                        if (!_isC3)
                        {
                            byte[] buffer2 = new byte[BUFFERSIZE];

                            tableName = "templatev10";
                            // Template field order: FingerID (3), Template (5) and Size (0) are
                            // copied. A record needs more than seven fields, and the header line's
                            // first field contains "Size".
                            fieldNames = "Size\tUID\tPin\tFingerID\tValid\tTemplate\tResverd\tEndTag";
                            devdatfilter = "Pin="+dwEnrollNumber;
                            options = "";

                            if (GetDeviceData(h, ref buffer2[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options) >= 0)
                            {
                                System.Threading.Thread.Sleep(100);
                                string templateData = System.Text.Encoding.Default.GetString(buffer2);

                                string[] array3 = templateData.Split('\r');

                                foreach (string line3 in array3)// Line is record
                                {
                                    string[] array4 = line3.Split(',');

                                    if (array4.Length <= 7 || array4[0].Contains("Size"))
                                    {
                                        continue;
                                    }

                                    // Row layout: finger id as int, template text, size text, and
                                    // an empty byte array. The same layout is used by every
                                    // template parser in this class.
                                    table.Rows.Add(Convert.ToInt32(array4[3]), array4[5], array4[0], new byte[0]);
                                }
                            }
                        }
                    }

                    // Group, StartTime and EndTime are read but not copied into the row, and name
                    // is never read from the device, so it stays empty.
                    retorno.Rows.Add(dwEnrollNumber.ToString(), name, password, privilege, hasAccess, cardnumber, table, true, 0, new DataTable(), new DataTable());
                }

                StartRealTimeReads();

                return retorno;
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToGetUserInfo;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override DataTable GetAllUserInfo()
        {
            // Includes templates: same as GetAllUserInfo(true, ...).
            return BuildAllUserInfoTable(true);
        }

        /// <summary>
        /// getFaces and getPalm have no effect; only getFingerPrints decides whether templates are
        /// read.
        /// </summary>
        public override DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm)
        {
            return BuildAllUserInfoTable(getFingerPrints);
        }

        /// <summary>
        /// Lists users authorized on one door. It reads the userauthorize rows for AuthorizeDoorId,
        /// then reads each row's user record and, optionally, its templates. doorsInBio 0 means no
        /// door filter and falls back to BuildAllUserInfoTable.
        /// </summary>
        public override DataTable GetAllUserInfoInbioDoors(bool getFingerPrints, int doorsInBio)
        {
            try
            {
                if (doorsInBio == 0)
                {
                    return BuildAllUserInfoTable(getFingerPrints);
                }

                StopRealTimeReads();

                DataTable retorno = AccessUtils.AccessUtils.GenerateUserInformationTable();

                int BUFFERSIZE = 10 * 1024 * 1024;

                byte[] buffer = new byte[BUFFERSIZE];
                byte[] buffer2 = new byte[BUFFERSIZE];

                string tableName = "userauthorize";
                string fieldNames = "Pin\tAuthorizeTimezoneId\tAuthorizeDoorId";
                string devdatfilter = "AuthorizeDoorId=" + doorsInBio;
                string options = "";

                LogMessage("devdatfilter: " + devdatfilter);

                if (GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options) >= 0)
                {
                    System.Threading.Thread.Sleep(100);

                    int privilege = -1;
                    string name = string.Empty;
                    string password = string.Empty;
                    int dwEnrollNumber = -1;
                    bool hasAccess = false;
                    string cardNumber = string.Empty;

                    string authorizeData = System.Text.Encoding.Default.GetString(buffer);

                    String[] array = authorizeData.Split('\r');

                    foreach (string line in array)// Line is record
                    {
                        String[] array2 = line.Split(',');

                        // Skips short lines and the header, whose first field contains "Pin".
                        if (array2.Length < 3 || array2[0].Contains("Pin"))
                        {
                            continue;
                        }

                        tableName = "user";
                        fieldNames = "CardNo\tPin\tPassword\tGroup\tStartTime\tEndTime\tSuperAuthorize";
                        // Records are separated by \r\n and the text was split on '\r', so every
                        // line after the first starts with '\n'. Splitting on '\n' and taking
                        // element 1 yields the pin. The first line is the header, which is skipped
                        // above, so it never reaches this index.
                        devdatfilter = "Pin=" + array2[0].Split('\n')[1];

                        if (GetDeviceData(h, ref buffer2[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options) >= 0)
                        {
                            System.Threading.Thread.Sleep(100);

                            string userData = System.Text.Encoding.Default.GetString(buffer2);

                            String[] array3 = userData.Split('\r');

                            foreach (string line2 in array3)// Line is record
                            {
                                if (line2.Contains("CardNo") || line2.Contains("\0"))
                                {
                                    continue;
                                }

                                String[] array4 = line2.Split(',');

                                if (array4.Length < 7)
                                {
                                    continue;
                                }

                                dwEnrollNumber = Convert.ToInt32(array4[1]);
                                privilege = Convert.ToInt32(array4[6]);
                                password = array4[2];
                                hasAccess = true;
                                cardNumber = array4[0].Trim();

                                //check 2 cards
                                if (NeedSentTwoCards && NumberToAddTwoCards > 0)
                                {
                                    // In two-card mode, pins above NumberToAddTwoCards are the
                                    // shifted companions and are left out, so each person is
                                    // listed once under the base pin; a pin equal to the threshold
                                    // is kept.
                                    if (dwEnrollNumber > NumberToAddTwoCards)
                                    {
                                        continue;
                                    }
                                }

                                DataTable table = AccessUtils.AccessUtils.GenerateFingerTable();

                                if (!_isC3)
                                {
                                    byte[] buffer3 = new byte[BUFFERSIZE];

                                    tableName = "templatev10";
                                    fieldNames = "Size\tUID\tPin\tFingerID\tValid\tTemplate\tResverd\tEndTag";
                                    devdatfilter = "Pin=" + dwEnrollNumber;
                                    options = "";

                                    if (getFingerPrints)
                                    {
                                        if (GetDeviceData(h, ref buffer3[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options) >= 0)
                                        {
                                            System.Threading.Thread.Sleep(100);
                                            string templateData = System.Text.Encoding.Default.GetString(buffer3);

                                            String[] array5 = templateData.Split('\r');

                                            foreach (string line3 in array5)// Line is record
                                            {
                                                String[] array6 = line3.Split(',');

                                                if (array6.Length <= 7 || array6[0].Contains("Size"))
                                                {
                                                    continue;
                                                }

                                                table.Rows.Add(Convert.ToInt32(array6[3]), array6[5], array6[0], new byte[0]);
                                            }
                                        }
                                    }
                                }

                                bool add = true;

                                // If a pin comes back in several userauthorize rows, this linear
                                // scan over column 0 keeps only its first row.
                                for (int idxRet = 0; idxRet < retorno.Rows.Count; idxRet++)
                                {
                                    if (retorno.Rows[idxRet][0].Equals(dwEnrollNumber.ToString()))
                                    {
                                        add = false;
                                        break;
                                    }
                                }

                                if (add)
                                {
                                    retorno.Rows.Add(dwEnrollNumber.ToString(), name, password, privilege, hasAccess, cardNumber, table, true, 0, new DataTable(), new DataTable());
                                }
                            }
                        }
                    }
                }

                StartRealTimeReads();

                return retorno;
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToGetAllUserInfo;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Reads the whole user table, with one reconnect retry if the read fails. For each record
        /// it optionally reads templates (non-C3 only) and adds one row. If anything throws, it
        /// raises the error event and returns null.
        /// </summary>
        private DataTable BuildAllUserInfoTable(bool getFingerPrints)
        {
            try
            {
                StopRealTimeReads();

                DataTable retorno = AccessUtils.AccessUtils.GenerateUserInformationTable();

                int BUFFERSIZE = 10 * 1024 * 1024;

                byte[] buffer = new byte[BUFFERSIZE];

                string tableName = "user";
                string fieldNames = "CardNo\tPin\tPassword\tGroup\tStartTime\tEndTime\tSuperAuthorize";
                string devdatfilter = "";
                string options = "";

                int ret = GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options);
                System.Threading.Thread.Sleep(100);
                // One retry: disconnect, wait, reconnect, pause the polling that ConnectEthernet
                // restarted, wait again, and read again.
                if (ret < 0)
                {
                    this.Disconnect();
                    System.Threading.Thread.Sleep(2000);

                    ConnectEthernet();
                    StopRealTimeReads();

                    System.Threading.Thread.Sleep(2000);
                    ret = GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options);
                    System.Threading.Thread.Sleep(100);
                }

                if (ret >= 0)
                {
                    int privilege = -1;
                    string name = string.Empty;
                    string password = string.Empty;
                    int dwEnrollNumber = -1;
                    bool hasAccess = false;
                    string cardNumber = string.Empty;

                    string userData = System.Text.Encoding.Default.GetString(buffer);

                    String[] array = userData.Split('\r');

                    foreach (string line in array)// Line is record
                    {
                        if (line.Contains("CardNo") || line.Contains("\0"))
                        {
                            continue;
                        }

                        String[] array2 = line.Split(',');

                        if (array2.Length < 7)
                        {
                            continue;
                        }

                        dwEnrollNumber = Convert.ToInt32(array2[1]);
                        privilege = Convert.ToInt32(array2[6]);
                        password = array2[2];
                        hasAccess = true;
                        cardNumber = array2[0].Trim();

                        //check 2 cards
                        if (NeedSentTwoCards && NumberToAddTwoCards > 0)
                        {
                            // Companion pins above NumberToAddTwoCards are skipped, as in
                            // GetAllUserInfoInbioDoors.
                            if (dwEnrollNumber > NumberToAddTwoCards)
                            {
                                continue;
                            }
                        }

                        DataTable table = AccessUtils.AccessUtils.GenerateFingerTable();

                        if (!_isC3)
                        {
                            // A new 10 MB buffer is allocated for every user's template query.
                            byte[] buffer2 = new byte[BUFFERSIZE];

                            tableName = "templatev10";
                            fieldNames = "Size\tUID\tPin\tFingerID\tValid\tTemplate\tResverd\tEndTag";
                            devdatfilter = "Pin=" + dwEnrollNumber;
                            options = "";

                            if (getFingerPrints)
                            {
                                if (GetDeviceData(h, ref buffer2[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options) >= 0)
                                {
                                    System.Threading.Thread.Sleep(100);
                                    string templateData = System.Text.Encoding.Default.GetString(buffer2);

                                    String[] array3 = templateData.Split('\r');

                                    foreach (string line2 in array3)// Line is record
                                    {
                                        String[] array4 = line2.Split(',');

                                        if (array4.Length <= 7 || array4[0].Contains("Size"))
                                        {
                                            continue;
                                        }

                                        table.Rows.Add(Convert.ToInt32(array4[3]), array4[5], array4[0], new byte[0]);
                                    }
                                }
                            }
                        }
                        // There is no duplicate check here; each user record that passes the
                        // filters becomes one row.
                        retorno.Rows.Add(dwEnrollNumber.ToString(), name, password, privilege, hasAccess, cardNumber, table, true, 0, new DataTable(), new DataTable());
                    }
                }

                StartRealTimeReads();

                return retorno;
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToGetAllUserInfo;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Returns -1 for every dwInfo without querying the device.
        /// </summary>
        public override int GetDeviceInfo(int dwInfo)
        {
            try
            {
                int retorno = -1;

                return retorno;
            }
            catch
            {
                _lastError = LastError.UnableToGetDeviceInfo;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return -1;
            }
        }

        /// <summary>
        /// Returns an empty string without querying the device; ProductCode below does the same.
        /// </summary>
        public override string FirmwareVersion()
        {
            try
            {
                string retorno = string.Empty;

                return retorno;
            }
            catch
            {
                _lastError = LastError.UnableToGetFirmwareVersion;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        public override string ProductCode()
        {
            try
            {
                string retorno = string.Empty;

                return retorno;
            }
            catch
            {
                _lastError = LastError.UnableToGetProductCode;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns false without contacting the device. PlaySound, ClearLCD and WriteToLCD below
        /// behave the same way.
        /// </summary>
        public override bool Beep(int delayMS)
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToBeep;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
            
        }

        public override bool PlaySound(int index)
        {
            try
            {
                    return false;
            }
            catch
            {
                _lastError = LastError.UnablePlayingSound;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }


        public override bool ClearLCD()
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToClearLcd;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool WriteToLCD(int row, int col, string text)
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToWriteLcd;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns -1 for every dwInfo without querying the device.
        /// </summary>
        public override int GetDeviceStatus(int dwInfo)
        {
            int retorno = -1;
            try
            {
                return retorno;
            }
            catch
            {
                _lastError = LastError.UnableToGetDeviceStatus;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return retorno;
            }
        }

        /// <summary>
        /// Downloads the whole transaction table, with one reconnect retry, and turns each record
        /// into a log row; byPeriod and the dates are not applied. The field order follows
        /// fieldNames: 0 Cardno, 1 Pin, 2 Verified, 3 DoorID, 4 EventType, 5 InOutState, 6
        /// Time_second. The row's door column is set to -1 rather than taken from DoorID.
        /// </summary>
        public override DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                StopRealTimeReads();

                DataTable retorno = AccessUtils.AccessUtils.GenerateGeneralLogTable();

                int BUFFERSIZE = 10 * 1024 * 1024;

                Byte[] buffer = new Byte[BUFFERSIZE];

                string tableName = "transaction";
                string fieldNames = "Cardno\tPin\tVerified\tDoorID\tEventType\tInOutState\tTime_second";
                string devdatfilter = "";
                string options = "";

                int ret = GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options);
                System.Threading.Thread.Sleep(100);
                if (ret < 0)
                {
                    this.Disconnect();
                    System.Threading.Thread.Sleep(2000);

                    ConnectEthernet();
                    StopRealTimeReads();

                    System.Threading.Thread.Sleep(2000);
                    ret = GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options);
                    System.Threading.Thread.Sleep(100);
                }

                if (ret >= 0)
                {
                    
                    string transactionData = System.Text.Encoding.Default.GetString(buffer);
                    String[] array = transactionData.Split('\r');

                    foreach (string line in array)//Line is record
                    {
                        String[] array2 = line.Split(',');

                        // Needs at least seven fields; the header line's first field contains
                        // "Cardno".
                        if (array2.Length <= 6 || array2[0].Contains("Cardno"))
                        {
                            continue;
                        }

                        int parsedPin = 0;

                        // Records whose pin is not numeric, or whose pin is 0, are skipped.
                        if (!int.TryParse(array2[1], out parsedPin))
                        {
                            continue;
                        }

                        if (Convert.ToInt32(array2[1]) == 0)
                        {
                            continue;
                        }

                        int pin = Convert.ToInt32(array2[1]);
                        int verified = Convert.ToInt32(array2[2]);
                        string cardNo = array2[0].Trim();
                        int eventType = Convert.ToInt32(array2[4]);
                        int inOutState = Convert.ToInt32(array2[5]);
                        int yy = -1;
                        int mm = -1;
                        int dd = -1;
                        int hh = -1;
                        int nn = -1;
                        int ss = -1;


                        // Decodes the packed seconds count, the inverse of the encoding in
                        // SetDeviceTime: 31-day months, 12-month years, counted from 2000.
                        // Example: 35,006,706 gives ss 6, nn 5, hh 4, then dd 405 % 31 + 1 = 3, mm
                        // 13 % 12 + 1 = 2, and yy 1 + 2000 = 2001.
                        int TimeSecond = Convert.ToInt32(array2[6]);
                        ss = TimeSecond % 60;
                        TimeSecond /= 60;

                        nn = TimeSecond % 60;
                        TimeSecond /= 60;

                        hh = TimeSecond % 24;
                        TimeSecond /= 24;

                        dd = TimeSecond % 31 + 1;
                        TimeSecond /= 31;

                        mm = TimeSecond % 12 + 1;
                        TimeSecond /= 12;

                        yy = TimeSecond + 2000;


                        int idxDoor = -1;
                        DateTime verifyTime = DateTime.MinValue;

                        try
                        {
                            // Impossible values such as day 31 of month 2 throw here. The row is
                            // still added, with DateTime.MinValue as its time.
                            verifyTime = new DateTime(yy, mm, dd, hh, nn, ss);
                        }
                        catch (Exception)
                        {
                        }

                        if (pin != 0)
                        {
                            //check 2 cards
                            if (NeedSentTwoCards && NumberToAddTwoCards > 0)
                            {
                                // Companion pins are folded back to the base pin. Example: with
                                // NumberToAddTwoCards 100000, pin 100042 is stored as 42; pins at
                                // or below 100000 are kept as they are.
                                if (pin > NumberToAddTwoCards)
                                {
                                    pin = pin - NumberToAddTwoCards;
                                }
                            }
                            // Column order: pin text, verified, in/out state, door (-1), time,
                            // card, -1, event type.
                            retorno.Rows.Add(pin.ToString(), verified, inOutState, idxDoor, verifyTime, cardNo, -1, eventType);
                        }
                        
                    }
                }

                StartRealTimeReads();

                return retorno;
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToGetLogData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Reads the templatev10 rows for one pin and finger id and returns only the template text
        /// of each. On C3 it returns an empty table without contacting the device.
        /// </summary>
        public override DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            DataTable retorno = AccessUtils.AccessUtils.GenerateFingerStrTable();

            if (_isC3)
            {
                return retorno;
            }

            try
            {
                StopRealTimeReads();

                int BUFFERSIZE = 10 * 1024 * 1024;

                Byte[] buffer = new Byte[BUFFERSIZE];

                string tableName = "templatev10";
                // Two conditions joined by a tab narrow the query to one finger of one pin.
                string devdatfilter = "Pin=" + dwEnrollNumber + "\tFingerID="+dwBackupNumber;
                string fieldNames = "";
                string options = "";

                // The return code is not checked; whatever text the buffer holds afterwards is
                // parsed.
                GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, fieldNames, devdatfilter, options);
                System.Threading.Thread.Sleep(100);

                string templateData = System.Text.Encoding.Default.GetString(buffer);
                string[] array3 = templateData.Split('\r');

                foreach (string line3 in array3)// Line is record
                {
                    string[] array4 = line3.Split(',');

                    if (array4.Length <= 7 || array4[0].Contains("Size"))
                    {
                        continue;
                    }

                    retorno.Rows.Add("", array4[5], "");

                }

                StartRealTimeReads();

                return retorno;
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToGetEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }

        }

        /// <summary>
        /// Has no effect; the try block is empty.
        /// </summary>
        public override void SetCardNumber(int index, uint cardNumber)
        {
            try
            {
            }
            catch
            {
                _lastError = LastError.UnableToSetCardNumber;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
        }


        /// <summary>
        /// Returns false without contacting the device; ReleaseMovimentsOnBuffer below does the
        /// same.
        /// </summary>
        public override bool RefreshData()
        {
            try
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        public override bool ReleaseMovimentsOnBuffer()
        {
            try
            {
                return false;
            }
            catch (Exception)
            {
                _lastError = LastError.UnableToReleaseData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Enables the poll timer only when the InbioTimer app setting converts to true. A missing
        /// setting converts to false and leaves the timer alone. A value that is not a boolean
        /// throws FormatException, which is logged. The method always returns true, so callers
        /// cannot tell whether polling started.
        /// </summary>
        public override bool StartRealTimeReads()
        {
            try
            {
                if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["InbioTimer"]))
                {
                    realTime.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                LogMessage("", ex);
            }

            return true;
        }

        /// <summary>
        /// Mirror of StartRealTimeReads. With InbioTimer false or missing, the timer is left as it
        /// is; since StartRealTimeReads then never enables it, it stays off.
        /// </summary>
        public override bool StopRealTimeReads()
        {
            try
            {
                if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["InbioTimer"]))
                {
                    realTime.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                LogMessage("", ex);
            }

            return true;
        }

        /// <summary>
        /// Returns false without touching any table.
        /// </summary>
        public override bool RemoveIDFromHashTable(string key)
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }

        }

        #endregion

        #region C3 ONLY Envelopes

        /// <summary>
        /// Returns true without queuing or sending anything.
        /// </summary>
        public override bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds)
        {
            return true;
        }

        /// <summary>
        /// Returns false without contacting the device.
        /// </summary>
        public override bool EnableUser(int enrollNumber, bool enable)
        {
            try
            {
                    return false;
            }
            catch
            {
                _lastError = LastError.UnableToSetUserTZInC3;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Queues a user record that carries only Pin and Group; userGroup is not part of it. The
        /// record is sent with the other queued user records by SendInbioInformation.
        /// </summary>
        public override bool SetUserGroup(int enrollNumber, string idGroup, int userGroup)
        {
            try
            {
                string dataToSend = "Pin=" + enrollNumber + "\t" + "Group=" + idGroup;

                listUser.Add(dataToSend);

                return true;

            }
            catch
            {
                _lastError = LastError.UnableToSetUserTZInC3;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                StartRealTimeReads();

                return false;
            }
        }


        /// <summary>
        /// Returns false without contacting the device.
        /// </summary>
        public override bool SetGroupTZ(int groupId, ArrayList timeZoneIds)
        {
            try
            {
                return false;
            }
            catch
            {
                _lastError = LastError.UnableToSetUserTZInC3;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Queues a timezone record: TimezoneId followed by the text that
        /// DayScheduleBlock.GetTZStringZKInBio builds from weekTimeZone. Nothing is sent until
        /// SendInbioInformation runs.
        /// </summary>
        public override bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone)
        {
            string timeZoneString = "";
            DeviceConnections.DayScheduleBlock dayScheduleBlock = new DeviceConnections.DayScheduleBlock();

            timeZoneString = dayScheduleBlock.GetTZStringZKInBio(weekTimeZone);

            StringBuilder vTimezone = new StringBuilder();

            vTimezone.Append("TimezoneId=" + timeZoneNumber + "\t");
            vTimezone.Append(timeZoneString);

            listTimezone.Add(vTimezone.ToString());

            return true;
        }

              
        /// <summary>
        /// Writes the lock duration, punch interval and sensor type of four doors in one
        /// SetDeviceParam call through setInbioParameters. Door names, status delays and the lock
        /// flags are accepted but not sent.
        /// </summary>
        public override bool SetInBioConfigurations(string door1Name, string door2Name, string door3Name, string door4Name, int door1LockDuration, int door2LockDuration, int door3LockDuration, int door4LockDuration, int door1PunchTime, int door2PunchTime, int door3PunchTime, int door4PunchTime, string door1Sensor, string door2Sensor, string door3Sensor, string door4Sensor, int door1StatusDelay, int door2StatusDelay, int door3StatusDelay, int door4StatusDelay, bool door1Lock, bool door2Lock, bool door3Lock, bool door4Lock)
        {
            try
            {
                int door1SensorValue;
                // Sensor labels map to codes by exact, case-sensitive match: "Nenhum" 0, "Abertura
                // normal" 1, "Fecho normal" 2, and any other text 0. A null label throws, and the
                // call returns false.
                if(door1Sensor.Equals("Nenhum"))
                {
                    door1SensorValue = 0;
                }
                else if (door1Sensor.Equals("Abertura normal"))
                {
                    door1SensorValue = 1;
                }
                else if (door1Sensor.Equals("Fecho normal"))
                {
                    door1SensorValue = 2;
                }
                else
                {
                    door1SensorValue = 0;
                }

                int door2SensorValue;
                if (door2Sensor.Equals("Nenhum"))
                {
                    door2SensorValue = 0;
                }
                else if (door2Sensor.Equals("Abertura normal"))
                {
                    door2SensorValue = 1;
                }
                else if (door2Sensor.Equals("Fecho normal"))
                {
                    door2SensorValue = 2;
                }
                else
                {
                    door2SensorValue = 0;
                }

                int door3SensorValue;
                if (door3Sensor.Equals("Nenhum"))
                {
                    door3SensorValue = 0;
                }
                else if (door3Sensor.Equals("Abertura normal"))
                {
                    door3SensorValue = 1;
                }
                else if (door3Sensor.Equals("Fecho normal"))
                {
                    door3SensorValue = 2;
                }
                else
                {
                    door3SensorValue = 0;
                }

                int door4SensorValue;
                if (door4Sensor.Equals("Nenhum"))
                {
                    door4SensorValue = 0;
                }
                else if (door4Sensor.Equals("Abertura normal"))
                {
                    door4SensorValue = 1;
                }
                else if (door4Sensor.Equals("Fecho normal"))
                {
                    door4SensorValue = 2;
                }
                else
                {
                    door4SensorValue = 0;
                }


                String value = "";
                // Parameters are comma-separated Name=value pairs. Example: lock durations 5, 5,
                // 3, 3 produce
                // "Door1Drivertime=5,Door2Drivertime=5,Door3Drivertime=3,Door4Drivertime=3",
                // followed by the Intertime and SensorType groups.
                value = "Door1Drivertime=" + door1LockDuration + 
                    ",Door2Drivertime=" + door2LockDuration +
                    ",Door3Drivertime=" + door3LockDuration +
                    ",Door4Drivertime=" + door4LockDuration;
                value = value + ",Door1Intertime=" + door1PunchTime +
                    ",Door2Intertime=" + door2PunchTime +
                    ",Door3Intertime=" + door3PunchTime +
                    ",Door4Intertime=" + door4PunchTime;
                value = value + ",Door1SensorType=" + door1SensorValue +
                    ",Door2SensorType=" + door2SensorValue +
                    ",Door3SensorType=" + door3SensorValue +
                    ",Door4SensorType=" + door4SensorValue;

                return setInbioParameters(value);
            }
            catch
            {
                // A failure here is reported with the UnableToSetDeviceTime code.
                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Queues a timezone record with TimezoneId followed by 30 slot values: three per weekday
        /// and three for each of the three holiday types. Every pair, including the last, ends with
        /// a tab.
        /// </summary>
        public override bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3,
            int Mon1, int Mon2, int Mon3,
            int Tue1, int Tue2, int Tue3,
            int Wed1, int Wed2, int Wed3,
            int Thu1, int Thu2, int Thu3,
            int Fri1, int Fri2, int Fri3,
            int Sat1, int Sat2, int Sat3,
            int Hol1Time1, int Hol1Time2, int Hol1Time3,
            int Hol2Time1, int Hol2Time2, int Hol2Time3,
            int Hol3Time1, int Hol3Time2, int Hol3Time3)
        {
            StopRealTimeReads();

            StringBuilder vTimezone = new StringBuilder();

            vTimezone.Append("TimezoneId=" + idTimeZone + "\t");

            vTimezone.Append("SunTime1=" + Sun1 + "\t");
            vTimezone.Append("SunTime2=" + Sun2 + "\t");
            vTimezone.Append("SunTime3=" + Sun3 + "\t");
            vTimezone.Append("MonTime1=" + Mon1 + "\t");
            vTimezone.Append("MonTime2=" + Mon2 + "\t");
            vTimezone.Append("MonTime3=" + Mon3 + "\t");
            vTimezone.Append("TueTime1=" + Tue1 + "\t");
            vTimezone.Append("TueTime2=" + Tue2 + "\t");
            vTimezone.Append("TueTime3=" + Tue3 + "\t");
            vTimezone.Append("WedTime1=" + Wed1 + "\t");
            vTimezone.Append("WedTime2=" + Wed2 + "\t");
            vTimezone.Append("WedTime3=" + Wed3 + "\t");
            vTimezone.Append("ThuTime1=" + Thu1 + "\t");
            vTimezone.Append("ThuTime2=" + Thu2 + "\t");
            vTimezone.Append("ThuTime3=" + Thu3 + "\t");
            vTimezone.Append("FriTime1=" + Fri1 + "\t");
            vTimezone.Append("FriTime2=" + Fri2 + "\t");
            vTimezone.Append("FriTime3=" + Fri3 + "\t");
            vTimezone.Append("SatTime1=" + Sat1 + "\t");
            vTimezone.Append("SatTime2=" + Sat2 + "\t");
            vTimezone.Append("SatTime3=" + Sat3 + "\t");
            vTimezone.Append("Hol1Time1=" + Hol1Time1 + "\t");
            vTimezone.Append("Hol1Time2=" + Hol1Time2 + "\t");
            vTimezone.Append("Hol1Time3=" + Hol1Time3 + "\t");
            vTimezone.Append("Hol2Time1=" + Hol2Time1 + "\t");
            vTimezone.Append("Hol2Time2=" + Hol2Time2 + "\t");
            vTimezone.Append("Hol2Time3=" + Hol2Time3 + "\t");
            vTimezone.Append("Hol3Time1=" + Hol3Time1 + "\t");
            vTimezone.Append("Hol3Time2=" + Hol3Time2 + "\t");
            vTimezone.Append("Hol3Time3=" + Hol3Time3 + "\t");

            listTimezone.Add(vTimezone.ToString());

            return true;
        }

        /// <summary>
        /// Queues a userauthorize record linking a pin to a timezone and a door, for example
        /// Pin=42, AuthorizeTimezoneId=1, AuthorizeDoorId=3 separated by tabs. SendInbioInformation
        /// writes it.
        /// </summary>
        public override bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId)
        {
            StringBuilder dataToSend = new StringBuilder();
            dataToSend.Append("Pin=");
            dataToSend.Append(idEmployee);
            dataToSend.Append("\t");
            dataToSend.Append("AuthorizeTimezoneId=");
            dataToSend.Append(idTimeZone);
            dataToSend.Append("\t");
            dataToSend.Append("AuthorizeDoorId=");
            dataToSend.Append(AuthorizeDoorId);

            listUserAuthorize.Add(dataToSend.ToString());

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Queues a templatev10 record marked Valid=1 for the pin and finger id. C3 devices report
        /// success without queuing. dwMachinePrivilege, dwPassword and templateBytes are not part
        /// of the record.
        /// </summary>
        private bool PerformSetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {
            if (_isC3)
            {
                return true;
            }

            try
            {
                    // A null dwEnrollData throws here; the call then raises the error event and
                    // returns false.
                    string dataToSend = "Pin=" + dwEnrollNumber.ToString() + "\t" +
                            "FingerID="+ dwBackupNumber.ToString() + "\t" +
                            "Valid=1" + "\t" + 
                            "Template="+ dwEnrollData.ToString();

                listTemplatev10.Add(dataToSend);

                return true;

            }
            catch
            {
                _lastError = LastError.UnableToSetEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                StartRealTimeReads();

                return false;
            }
        }

        /// <summary>
        /// Queues one user record of CardNo, Pin, Password, Group, StartTime and EndTime. name,
        /// privilege, enabled and hasAccess are not in it.
        /// </summary>
        private bool PerformSetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime)
        {

            try
            {
                // Passwords shorter than two characters are sent empty: "7" becomes "", while "12"
                // is kept. A null password throws, and the method returns false.
                if (password.Length <2)
                {
                    password = "";
                }

                string dataToSend = "CardNo=" + RFIDCardnumber + "\t" +
                    "Pin=" + dwEnrollNumber + "\t" +
                    "Password=" + password + "\t" +
                    "Group=" + group + "\t" +
                    "StartTime=" + startTime + "\t" +
                    "EndTime=" + endTime;


                // The logged copy hides a non-empty password as *** by replacing its exact
                // Password=...tab segment.
                LogMessage("data to send: " + (password == "" ? dataToSend : dataToSend.Replace("Password=" + password + "\t", "Password=***\t")));

                listUser.Add(dataToSend);

                return true;

            }
            catch
            {
                _lastError = LastError.UnableToSetUserInfo;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        /// <summary>
        /// Returns false without connecting.
        /// </summary>
        private bool ConnectEthernetWithoutRelease()
        {
            bool ret = false;

            try
            {
                return ret;
            }
            catch (Exception)
            {
                _lastError = LastError.UnableToConnect;
                _lastErrorString = GetStringFromLastError();

                return false;
            }
        }

        /// <summary>
        /// Reports success without contacting the device.
        /// </summary>
        public override bool SwitchRelay(string idDevices, int doorNumber, bool activate)
        {
            try
            {
                    return true;
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        #endregion


        #region Not supported envelopes

        /// <summary>
        /// Always raises the error event and returns false. Several methods below use the same
        /// throw-and-catch pattern; some of them return true instead.
        /// </summary>
        public override bool InitSDK()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        /// <summary>
        /// Raises the error event but returns true.
        /// </summary>
        public override bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToSetAccessPeriodOfTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Returns true without contacting the device; the overload below does the same.
        /// </summary>
        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates)
        {
            try
            {
                return true;
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates)
        {
            try
            {
                return true;
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Raises the error event, then falls back to a full GetGeneralLogData download. The dates
        /// it passes are not applied there.
        /// </summary>
        public override DataTable GetNewRecords()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return GetGeneralLogData(false, DateTime.Now, DateTime.Now);
            }
        }

        /// <summary>
        /// Raises the error event and returns true; the device is not restarted.
        /// </summary>
        public override bool Restart(string idDevice)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Calls ControlDevice operation 1 directly. Unlike UnlockDoor(int, int), the delay is not
        /// clamped, polling is not paused and there is no retry; idDevice and manualClosing do not
        /// affect the call. An exception raises the error event and returns true.
        /// </summary>
        public override bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing)
        {
            try
            {
                if (ControlDevice(h, 1, doorNumber, 1, delay, 0, "") >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return true;
            }
        }

        /// <summary>
        /// Raises the error event and returns false.
        /// </summary>
        public override bool ReadCard()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }

        }

        /// <summary>
        /// Raises the error event and returns an empty string; the next method returns an empty
        /// table in the same way.
        /// </summary>
        public override string ReadFingerPrint()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToConnect;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return string.Empty;
            }
        }

        public override DataTable ReadFingerPrintZKUSBv10()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToConnect;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return new DataTable();
            }

        }

        /// <summary>
        /// This overload raises an UnableToConnect error and returns false, unlike the two
        /// SetEnrollData overloads that queue templates.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToConnect;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }




        #endregion

        /// <summary>
        /// Writes device parameters through SetDeviceParam with polling paused. Callers pass
        /// comma-separated Name=value pairs, as SetDeviceTime and SetInBioConfigurations do.
        /// </summary>
        public override bool setInbioParameters(string value)
        {
            try
            {
                StopRealTimeReads();

                // Null characters are stripped before the string reaches the log and the native
                // call.
                value = value.Replace("\0", "");

                LogMessage("value:" + value);
                int ret = SetDeviceParam(h, value);

                System.Threading.Thread.Sleep(100);

                // Polling resumes before the result is checked, so it also resumes after a failed
                // write.
                StartRealTimeReads();

                if (ret >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Writes inoutfun records directly with polling paused. There is no retry, and a negative
        /// result returns false.
        /// </summary>
        public override bool setInbioEvents(string value)
        {
            try
            {
                StopRealTimeReads();

                value = value.Replace("\0", "");

                int ret = SetDeviceData(h, "inoutfun", value, "");
                System.Threading.Thread.Sleep(100);

                StartRealTimeReads();

                if (ret >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Deletes the inoutfun records matched by the filter in value, with polling paused and no
        /// retry.
        /// </summary>
        public override bool deleteInbioEvents(string value)
        {
            try
            {
                StopRealTimeReads();

                value = value.Replace("\0", "");

                int ret = DeleteDeviceData(h, "inoutfun", value, "");
                System.Threading.Thread.Sleep(100);

                StartRealTimeReads();

                if (ret >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Raises the error event and returns an empty string; WriteTag below returns false in the
        /// same way.
        /// </summary>
        public override string ReadTag()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return "";
            }

        }

        public override bool WriteTag(string tagNumber)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }

        }

        /// <summary>
        /// Raises the error event and returns null.
        /// </summary>
        public override byte[] StartEnrollWithReturn(int userId, int fingerID)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return null;
            }
        }

        /// <summary>
        /// Raises the error event and returns an empty string. ReadSystemInfo and ReadConfig below
        /// behave the same way.
        /// </summary>
        public override string ReadCardWithReturn()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return "";
            }
        }

        public override string ReadSystemInfo()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return "";
            }
        }

        public override string ReadConfig()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return "";
            }

        }

        /// <summary>
        /// Raises the error event and returns true; no network setting is changed.
        /// </summary>
        public override bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port)
        {
            try
            {
                throw new Exception();
            }
            catch 
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }

        }

        /// <summary>
        /// Writes one multimcard record directly rather than through the queues. Empty group fields
        /// become "0", and every pair, including the last, ends with a tab.
        /// </summary>
        public override bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5)
        {
            try
            {
                StopRealTimeReads();

                if (group1 == "") group1 = "0";
                if (group2 == "") group2 = "0";
                if (group3 == "") group3 = "0";
                if (group4 == "") group4 = "0";
                if (group5 == "") group5 = "0";


                string dataToSend = "Index=" + index + "\t" +
                    "DoorId=" + doorId + "\t" +
                    "Group1=" + group1 + "\t" +
                    "Group2=" + group2 + "\t" +
                    "Group3=" + group3 + "\t" +
                    "Group4=" + group4 + "\t" +
                    "Group5=" + group5 + "\t";

                // With no connection handle, returns false before any device call.
                if (h == IntPtr.Zero)
                {
                    return false;
                }

                int ret = SetDeviceData(h, "multimcard", dataToSend, "");
                System.Threading.Thread.Sleep(100);
                StartRealTimeReads();

                if (ret >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Deletes multimcard rows by index or, when group is non-empty, by Group1 alone, in which
        /// case index is ignored. A negative result or an exception falls through to false.
        /// </summary>
        public override bool deleteInbioMultiCard(string index, string group)
        {
            try
            {
                StopRealTimeReads();

                string filtro = "Index=" + index;

                if (group != "")
                    filtro = "Group1=" + group;

                if (h == IntPtr.Zero)
                {
                    return false;
                }

                int ret = DeleteDeviceData(h, "multimcard", filtro, "");
                System.Threading.Thread.Sleep(100);
                StartRealTimeReads();

                if (ret >= 0)
                {
                    return true;
                }
            }
            catch
            {
                StartRealTimeReads();

                _lastError = LastError.UnableToSetDeviceTime;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

            }

            return false;
        }

        /// <summary>
        /// Raises the error event and returns false.
        /// </summary>
        public override bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        /// <summary>
        /// Generic table access selected by type. Type 0 reads tableName, with data as the field
        /// list, and returns the decoded buffer text, zero padding included, in strResult. Type 1
        /// writes data. Type 2 deletes rows matching data. Any other type leaves ok false.
        /// </summary>
        public override bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult)
        {
            bool ok = false;
            strResult = "";

            try
            {
                if (type == 0)
                {
                    StopRealTimeReads();

                    int BUFFERSIZE = 10 * 1024 * 1024;

                    Byte[] buffer = new Byte[BUFFERSIZE];

                    int ret = GetDeviceData(h, ref buffer[0], BUFFERSIZE, tableName, data, filter, options);

                    strResult = System.Text.Encoding.Default.GetString(buffer);

                    ok = ret >= 0;
                }
                else if (type == 1)
                {
                    int tentativa = 0;

                    // These five tables are only queued for SendInbioInformation and report
                    // success at once, without pausing polling. templatev10 is queued even on C3,
                    // where SendInbioInformation clears it without sending.
                    if (tableName == "user")
                    {
                        listUser.Add(data);
                        return true;
                    }
                    else if (tableName == "userauthorize")
                    {
                        listUserAuthorize.Add(data);
                        return true;
                    }
                    else if (tableName == "holiday")
                    {
                        listHoliday.Add(data);
                        return true;
                    }
                    else if (tableName == "timezone")
                    {
                        listTimezone.Add(data);
                        return true;
                    }
                    else if (tableName == "templatev10")
                    {
                        listTemplatev10.Add(data);
                        return true;
                    }
                    else
                    { 
                        StopRealTimeReads();

                        // Any other table is written immediately, with at most two
                        // disconnect/reconnect retries.
                        while (SetDeviceData(h, tableName, data, options) < 0 && tentativa < 2)
                        {
                            LogMessage("Error set device data from device, try again - " + _name);
                            System.Threading.Thread.Sleep(100);
                            tentativa++;

                            this.Disconnect();
                            System.Threading.Thread.Sleep(2000);

                            ConnectEthernet();
                            StopRealTimeReads();

                            System.Threading.Thread.Sleep(2000);

                        }
                    }

                    if (tentativa < 2)
                    {
                        ok = true;
                    }
                }
                else if (type == 2)
                {
                    StopRealTimeReads();

                    int tentativa = 0;

                    // Deletes get at most one disconnect/reconnect retry.
                    while (DeleteDeviceData(h, tableName, data, options) < 0 && tentativa < 1)
                    {
                        LogMessage("Error delete device data from device, try again - " + _name);
                        tentativa++;
                        System.Threading.Thread.Sleep(100);

                        this.Disconnect();
                        System.Threading.Thread.Sleep(2000);

                        ConnectEthernet();
                        StopRealTimeReads();

                        System.Threading.Thread.Sleep(2000);

                    }

                    if (tentativa < 1)
                    {
                        ok = true;
                    }
                }
            }
            catch
            {
                _lastError = LastError.UnableToUploadEnrollData;
                _lastErrorString = GetStringFromLastError();

                this.ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }

            // Runs for types 0 and 2, for direct type 1 writes and after exceptions, so polling
            // resumes on those paths.
            StartRealTimeReads();

            return ok;
        }

        /// <summary>
        /// Flushes the queues in the order user, userauthorize, holiday, timezone, templatev10,
        /// with one SetDeviceData call per non-empty queue. Records in a queue are joined with
        /// \r\n; two queued users become one string of two lines. This method neither pauses
        /// polling nor retries.
        /// </summary>
        public override bool SendInbioInformation()
        {
            int ret;
            string dataToSend = "";

            if (listUser.Count > 0)
            {
                foreach (string line in listUser)
                {
                    if (dataToSend != "")
                    {
                        dataToSend += "\r\n";
                    }
                    dataToSend += line;
                }

                ret = SetDeviceData(h, "user", dataToSend, "");
            
                LogMessage("result of send user: " + ret);
                // A failed write returns false at once. Queues already sent have been cleared,
                // while the failing queue and every later one keep their records for the next
                // call.
                if (ret < 0)
                {
                    return false;
                }
            }

            // Cleared only after a successful write, or when the queue was empty.
            listUser.Clear();
            dataToSend = "";

             if (listUserAuthorize.Count > 0)
            {
                foreach (string line in listUserAuthorize)
                {
                    if (dataToSend != "")
                    {
                        dataToSend += "\r\n";
                    }
                    dataToSend += line;
                }

                ret = SetDeviceData(h, "userauthorize", dataToSend, "");
                LogMessage("result of send userauthorize: " + ret);
                if (ret < 0)
                {
                    return false;
                }
            }

            listUserAuthorize.Clear();
            dataToSend = "";

            if (listHoliday.Count > 0)
            {
                foreach (string line in listHoliday)
                {
                    if (dataToSend != "")
                    {
                        dataToSend += "\r\n";
                    }
                    dataToSend += line;
                }

                ret = SetDeviceData(h, "holiday", dataToSend, "");
                LogMessage("result of send holiday: " + ret);
                if (ret < 0)
                {
                    return false;
                }
            }

            listHoliday.Clear();
            dataToSend = "";

            if (listTimezone.Count > 0)
            {
                foreach (string line in listTimezone)
                {
                    if (dataToSend != "")
                    {
                        dataToSend += "\r\n";
                    }
                    dataToSend += line;
                }

                ret = SetDeviceData(h, "timezone", dataToSend, "");
                LogMessage("result of send timezone: " + ret);
                if (ret < 0)
                {
                    return false;
                }
            }

            listTimezone.Clear();
            dataToSend = "";

            // On C3, queued templates are not sent but are still cleared below.
            if (!_isC3)
            {
                if (listTemplatev10.Count > 0)
                {
                    foreach (string line in listTemplatev10)
                    {
                        if (dataToSend != "")
                        {
                            dataToSend += "\r\n";
                        }
                        dataToSend += line;
                    }

                    ret = SetDeviceData(h, "templatev10", dataToSend, "");
                    LogMessage("result of send templatev10: " + ret);
                    if (ret < 0)
                    {
                        return false;
                    }
                }
            }
            listTemplatev10.Clear();


            return true;
        }
    }
}
