/*
 * Converts objects to and from their marshalled byte layout, and decodes map objects packed into
 * 32-bit values. Each conversion copies through a temporary HGlobal block of the data's size and
 * frees it before returning.
 */
namespace Car_Engine {
using System;
using System.Runtime.InteropServices;
//-----------------------------------------------------------------------------
public  static class StructManager {

    public static byte[] StructToArray(object _Struct) {
        int Size = Marshal.SizeOf(_Struct);
        byte[] Array = new byte[Size];
        IntPtr Buffer = Marshal.AllocHGlobal(Size);

        Marshal.StructureToPtr(_Struct, Buffer, false);
        Marshal.Copy(Buffer, Array, 0, Size);
        Marshal.FreeHGlobal(Buffer);
        
        return Array;
    }
    /// <summary>
    /// Reads the whole array as one structure.
    /// </summary>
    public static object ArrayToStruct(byte[] _Data, Type _Type) {
        return ArrayToStruct(_Data, 0, _Data.Length, _Type);
    }

    public static object ArrayToStruct(byte[] _Data, int _Start, int _Count, Type _Type) {
        object Result = new object();

        IntPtr Buffer = Marshal.AllocHGlobal(_Count);

        Marshal.Copy(_Data, _Start, Buffer, _Count);
        Result = Marshal.PtrToStructure(Buffer, _Type);
        Marshal.FreeHGlobal(Buffer);

        return Result;


    }

}
/// <summary>
/// Grid position and type of a map object; the packed constructor reads four bytes at _Start in
/// platform byte order, where the low 8 bits are T, the next 12 are Y and the top 12 are X, e.g.
/// 10490881 gives T 1, Y 20, X 10.
/// </summary>
public class MapObject {
    public int X;
    public int Y;
    public byte T;
    public MapObject() { }
    public MapObject(byte[] _Data, int _Start) {
        UInt32 _I = BitConverter.ToUInt32(_Data, _Start);
        T = (byte) (_I % 256);
        _I = _I / 256;
        Y = (int)(_I % 4096);
        _I = _I / 4096;
        X = (int)(_I % 4096);

        
    }
     
}
}
