/*
 * Event argument types for device connections: an error, a verification and an InBio event
 * trigger. Each type takes every value through its constructor and exposes it through get-only
 * properties, so an instance cannot change after it is raised. Every type carries IdDevice and
 * Name, and the first two also carry Ip.
 */
using System;

namespace DeviceConnections
{
    public class DeviceConnErrorEventArgs : EventArgs
    {
        public string IdDevice { get; }
        public string Name { get; }
        public string Ip { get; }
        public DateTime Time { get; }
        public string Error { get; }

        /// <summary>
        /// Time is whatever the caller passes. Nothing here reads the clock.
        /// </summary>
        public DeviceConnErrorEventArgs(string idDevice, string name, string ip, DateTime time, string error)
        {
            IdDevice = idDevice;
            Name = name;
            Ip = ip;
            Time = time;
            Error = error;
        }
    }

    public class DeviceConnVerifyEventArgs : EventArgs
    {
        public string IdDevice { get; }
        public string Name { get; }
        public string Ip { get; }
        /// <summary>
        /// EnrollNumber is an int here, unlike the string EnrollNumber columns of the AccessUtils
        /// tables.
        /// </summary>
        public int EnrollNumber { get; }
        public int InOutState { get; }
        public DateTime VerifyTime { get; }
        public int EventType { get; }
        public string CardNumber { get; }
        public string VerifyEmpFormat { get; }
        public int WorkCode { get; }
        public int DoorId { get; }

        /// <summary>
        /// The eleven parameters follow the property order. Several int parameters are adjacent, so
        /// swapping two of them still compiles.
        /// </summary>
        public DeviceConnVerifyEventArgs(string idDevice, string name, string ip, int enrollNumber, int inOutState, DateTime verifyTime, int eventType, string cardNumber, string verifyEmpFormat, int workCode, int doorId)
        {
            IdDevice = idDevice;
            Name = name;
            Ip = ip;
            EnrollNumber = enrollNumber;
            InOutState = inOutState;
            VerifyTime = verifyTime;
            EventType = eventType;
            CardNumber = cardNumber;
            VerifyEmpFormat = verifyEmpFormat;
            WorkCode = workCode;
            DoorId = doorId;
        }
    }

    /// <summary>
    /// Carries only the device identity, with no event payload.
    /// </summary>
    public class InbioEventTriggerEventArgs : EventArgs
    {
        public string IdDevice { get; }
        public string Name { get; }

        public InbioEventTriggerEventArgs(string idDevice, string name)
        {
            IdDevice = idDevice;
            Name = name;
        }
    }
}
