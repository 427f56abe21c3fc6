// SKELETON (compile only): issue 5 replaces this file.
using System;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    public struct WheelData
    {
        public Vector3 Position, Direction;

        public WheelData(Wheel _Wheel) { throw new NotImplementedException(); }
        public void ApplyToWheel(Wheel _Wheel) { throw new NotImplementedException(); }
        public byte[] Save() { throw new NotImplementedException(); }
        public static WheelData Load(byte[] _Data) { throw new NotImplementedException(); }
    }
}
