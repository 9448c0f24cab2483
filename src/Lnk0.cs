/*
 * Serializable data record whose constructor gives every field a default: empty text, zero
 * numbers, fixed arrays of three and seven elements, and a time text of "00:00".
 */
using System;

[Serializable]
public class Lnk0
{
    public String Nm;
    public int Thst;
    public int Lvl;
    public int[] Gts;
    public float[] Rt;
    public String[] Tr;
    public String Tt;
    public float[] Ts;

    public Lnk0()
    {
        this.Nm = "";
        this.Thst = 0;
        this.Lvl = 0;
        this.Gts = new int[3];
        this.Rt = new float[3];
        // The three string entries stay null until they are set.
        this.Tr = new String[3];
        this.Tt = "00:00";
        this.Ts = new float[7];
    }
}
