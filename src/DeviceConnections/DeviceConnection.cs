using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;

namespace DeviceConnections
{
    // What every device connector shares: the device's identity and settings, its last error,
    // the host's handlers and the operations that each connector implements.
    public abstract class DeviceConnection
    {
        protected string _idDevice;
        protected string _name;
        protected string _ip;
        protected bool _connected;
        protected bool _isC3;
        protected LastError _lastError;
        protected string _lastErrorString;
        protected DevicesType _deviceType;
        protected TimeTrackDevicesType _timeTrackDeviceType;
        protected int _inbioEventTrigger;

        // Assigned by the host; a connector invokes them as this.X(this, args).
        public EventHandler<DeviceConnErrorEventArgs> ErrorConnectingDevice;
        public EventHandler<DeviceConnVerifyEventArgs> UserVerify;
        public EventHandler<InbioEventTriggerEventArgs> InbioEventTriggerReceived;

        public string Ip { get { return _ip; } }
        public string CommunicationPassword { get; }
        public bool NeedSentTwoCards { get; }
        public int NumberToAddTwoCards { get; }

        protected DeviceConnection(string idDevice, string name, string location, int password, string ip, int port, bool enable, int machineNumber, string communicationPassword, bool timeDevice, bool accessDevice, bool deleteMovimentsAfterImport, int inbioEventTrigger, bool isIntegrated, bool needCardConversion, bool needSentTwoCards, int numberToAddTwoCards)
        {
            _idDevice = idDevice;
            _name = name;
            _ip = ip;
            _inbioEventTrigger = inbioEventTrigger;
            CommunicationPassword = communicationPassword;
            NeedSentTwoCards = needSentTwoCards;
            NumberToAddTwoCards = numberToAddTwoCards;
        }

        // "UnableToSetUserTZInC3" reads "Unable To Set User TZ In C3".
        protected string GetStringFromLastError()
        {
            return Regex.Replace(_lastError.ToString(), "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        protected void LogMessage(string message)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, _name, message);
        }

        protected void LogMessage(string message, Exception ex)
        {
            LogMessage(message + " " + ex.Message);
        }

        public abstract bool ConnectEthernet();
        public abstract string getDoorName();
        public abstract bool CheckConnection();
        public abstract bool ConnectCOM();
        public abstract bool Disconnect();
        public abstract bool EnableDevice(bool enable);
        public abstract bool Restart();
        public abstract bool ClearAdministrators();
        public abstract bool UnlockDoor(int delay, int doorNumber);
        public abstract bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract bool ClearAllData();
        public abstract bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber);
        public abstract bool SetDeviceTime(int timeZoneGMT);
        public abstract bool CancelOperation();
        public abstract bool StartIdentifyMode();
        public abstract bool StartEnroll(int userId, int fingerID);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes);
        public abstract bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime);
        public abstract DataTable GetUserInfo(int dwEnrollNumber);
        public abstract DataTable GetAllUserInfo();
        public abstract DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm);
        public abstract DataTable GetAllUserInfoInbioDoors(bool getFingerPrints, int doorsInBio);
        public abstract int GetDeviceInfo(int dwInfo);
        public abstract string FirmwareVersion();
        public abstract string ProductCode();
        public abstract bool Beep(int delayMS);
        public abstract bool PlaySound(int index);
        public abstract bool ClearLCD();
        public abstract bool WriteToLCD(int row, int col, string text);
        public abstract int GetDeviceStatus(int dwInfo);
        public abstract DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber);
        public abstract void SetCardNumber(int index, uint cardNumber);
        public abstract bool RefreshData();
        public abstract bool ReleaseMovimentsOnBuffer();
        public abstract bool StartRealTimeReads();
        public abstract bool StopRealTimeReads();
        public abstract bool RemoveIDFromHashTable(string key);
        public abstract bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds);
        public abstract bool EnableUser(int enrollNumber, bool enable);
        public abstract bool SetUserGroup(int enrollNumber, string idGroup, int userGroup);
        public abstract bool SetGroupTZ(int groupId, ArrayList timeZoneIds);
        public abstract bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone);
        public abstract bool SetInBioConfigurations(string door1Name, string door2Name, string door3Name, string door4Name, int door1LockDuration, int door2LockDuration, int door3LockDuration, int door4LockDuration, int door1PunchTime, int door2PunchTime, int door3PunchTime, int door4PunchTime, string door1Sensor, string door2Sensor, string door3Sensor, string door4Sensor, int door1StatusDelay, int door2StatusDelay, int door3StatusDelay, int door4StatusDelay, bool door1Lock, bool door2Lock, bool door3Lock, bool door4Lock);
        public abstract bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3,
            int Mon1, int Mon2, int Mon3,
            int Tue1, int Tue2, int Tue3,
            int Wed1, int Wed2, int Wed3,
            int Thu1, int Thu2, int Thu3,
            int Fri1, int Fri2, int Fri3,
            int Sat1, int Sat2, int Sat3,
            int Hol1Time1, int Hol1Time2, int Hol1Time3,
            int Hol2Time1, int Hol2Time2, int Hol2Time3,
            int Hol3Time1, int Hol3Time2, int Hol3Time3);
        public abstract bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId);
        public abstract bool SwitchRelay(string idDevices, int doorNumber, bool activate);
        public abstract bool InitSDK();
        public abstract bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates);
        public abstract DataTable GetNewRecords();
        public abstract bool Restart(string idDevice);
        public abstract bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing);
        public abstract bool ReadCard();
        public abstract string ReadFingerPrint();
        public abstract DataTable ReadFingerPrintZKUSBv10();
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint);
        public abstract bool setInbioParameters(string value);
        public abstract bool setInbioEvents(string value);
        public abstract bool deleteInbioEvents(string value);
        public abstract string ReadTag();
        public abstract bool WriteTag(string tagNumber);
        public abstract byte[] StartEnrollWithReturn(int userId, int fingerID);
        public abstract string ReadCardWithReturn();
        public abstract string ReadSystemInfo();
        public abstract string ReadConfig();
        public abstract bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port);
        public abstract bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5);
        public abstract bool deleteInbioMultiCard(string index, string group);
        public abstract bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template);
        public abstract bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult);
        public abstract bool SendInbioInformation();
    }
}
