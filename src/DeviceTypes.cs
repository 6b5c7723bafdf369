/*
 * Plain named values with no logic: device kinds, memory kinds, access kinds, broadcast marks,
 * widget kinds, a flag mask, a baud-rate choice and a found-model record holding one id.
 */
using System;

public enum DeviceType
{
    Unknown,
    Controller1,
    Controller2,
    Dynamixel1,
    Dynamixel2
}

public enum MemoryType
{
    EEPROM,
    RAM
}

public enum RwType
{
    R,
    RW
}

public enum BroadCastType
{
    X,
    O
}

public enum UiType
{
    ValueView,
    ValueOperation,
    AngleOperation,
    StateView,
    StateOperation,
    FlagView,
    FlagOperation
}

[Flags]
public enum FunctionMask
{
    None = 0,
    /// <summary>
    /// With every bit set, this value contains any other flag.
    /// </summary>
    All = ~0
}

namespace Kernel
{
    public enum BaudrateV2Type
    {
        Baud9600,
        Baud57600,
        Baud115200,
        Baud1M
    }

    public class FindedModel
    {
        public int id;
    }
}
