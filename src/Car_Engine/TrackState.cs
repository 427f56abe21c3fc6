// SKELETON (compile only): issue 4 replaces this file.
using System;

namespace Car_Engine
{
    public class TrackState
    {
        public int Laps;
        public float GoldTime, SilverTime, BronzeTime;
        public int GoldPrize, SilverPrize, BronzePrize;

        public byte GetPlace(float _Time) { throw new NotImplementedException(); }
        public int Prize(float _NewTime, float _OldBest) { throw new NotImplementedException(); }
    }
}
