/*
 * Device kinds with explicit codes, numbered from 0 for Link.
 */
using System;
namespace LinkCommunication.Core.Enum
{
    public enum DeviceType
    {
        Link = 0,
        Alarm = 1,
        NanoSPY = 2
    }

}
