/*
 * Daughterboard kinds with fixed numeric codes; None is 9, so 0 matches no member.
 */
using System;
namespace LinkCommunication.Core.Enum
{
    public enum DaughterboardType
    {
        Gprs = 1,
        Wifi = 2,
        Eth = 3,
        None = 9
    }
}
