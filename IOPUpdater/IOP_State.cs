/*
 * Defines two plain value types. One pairs a drive-letter string with a 64-bit remaining-space
 * count. The other holds 25 boolean flags: fifteen are named after languages, and ten more include
 * Custom. Both are filled only through positional constructors.
 */
using System;

public struct IOP_Mass_Store_Info
{
    public string driveletter;
    /// <summary>
    /// Int64 holds values past Int32's limit of 2,147,483,647.
    /// </summary>
    public Int64 remainingdrivespace;

    public IOP_Mass_Store_Info(string p1, Int64 p2)
    {
        driveletter = p1;
        remainingdrivespace = p2;
    }
}

public struct IOP_Installed_State
{
    public bool English;
    public bool German;
    public bool French;
    public bool Italian;
    public bool Spanish;
    public bool Czech;
    public bool Polish;
    public bool Russian;
    public bool Swedish;
    public bool Portuguese;
    public bool Turkish;
    public bool Dutch;
    public bool Chinese;
    public bool Finnish;
    public bool gp;
    public bool sinamics;
    public bool extendedSafety;
    public bool openLoop;
    public bool closedLoop;
    public bool rollerConveyor;
    public bool staging;
    public bool boost;
    public bool pid;
    public bool Hungarian;
    public bool Custom;

    /// <summary>
    /// Arguments bind by position, not by their p-numbering. gppool and sinamicspool are the
    /// fifteenth and sixteenth arguments, so p15 sets extendedSafety, and p22 sets Hungarian, which
    /// is declared after pid. Callers must pass flags in exactly this order.
    /// </summary>
    public IOP_Installed_State(bool p1, bool p2, bool p3, bool p4, bool p5, bool p6, bool p7, bool p8, bool p9, bool p10, bool p11, bool p12, bool p13, bool p14, bool gppool, bool sinamicspool, bool p15, bool p16, bool p17, bool p18, bool p19, bool p20, bool p21, bool p22, bool p23)
    {
        this.English = p1;
        this.German = p2;
        this.French = p3;
        this.Italian = p4;
        this.Spanish = p5;
        this.Czech = p6;
        this.Polish = p7;
        this.Russian = p8;
        this.Swedish = p9;
        this.Portuguese = p10;
        this.Turkish = p11;
        this.Dutch = p12;
        this.Chinese = p13;
        this.Finnish = p14;
        this.gp = gppool;
        this.sinamics = sinamicspool;
        this.extendedSafety = p15;
        this.openLoop = p16;
        this.closedLoop = p17;
        this.rollerConveyor = p18;
        this.staging = p19;
        this.boost = p20;
        this.pid = p21;
        this.Hungarian = p22;
        this.Custom = p23;
    }
}
