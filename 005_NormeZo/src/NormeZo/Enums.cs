/*
 * Enumerations for session kinds, statistics display modes, type modifiers, zoom levels and one
 * additional flag. StatsDisplayMode and TypeModifier use distinct powers of two, so their values
 * can be combined bitwise, though only AdditionalFlags carries the Flags attribute.
 */
using System;

namespace NormeZo
{
    [Flags]
    internal enum AdditionalFlags
    {
        ClientHungOnToSomething = 1
    }

    /// <summary>
    /// None is 0, the value of an unset field.
    /// </summary>
    internal enum SessionType
    {
        None = 0,
        Script = 1,
        Single = 2
    }

    public enum StatsDisplayMode : uint
    {
        LineGraph = 1,
        DensityGraph = 2,
        Area = 4,
        Data = 8,
        FluctuationAnalysis = 16,
        DistanceOverTime = 32,
        Symmetry = 64,
        Notes = 128
    }

    internal enum TypeModifier
    {
        Eyes_Closed = 1,
        Pillow = 2,
        Plate_Turned = 4,
        Game = 8
    }

    public enum ZoomLevels
    {
        Auto = 0,
        Normal = 8,
        x16 = 16,
        x32 = 32,
        x64 = 64,
        x128 = 128,
        x150 = 150,
        x200 = 200,
        x300 = 300,
        x500 = 500,
        x750 = 750,
        x1000 = 1000
    }
}
