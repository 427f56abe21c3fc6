namespace Car_Engine
{
    /// <summary>
    /// A track's time trial: laps, the three medal times and their prizes. A time strictly lower
    /// than a medal's time wins it.
    /// </summary>
    public class TrackState
    {
        public int Laps;
        public float GoldTime, SilverTime, BronzeTime;
        public int GoldPrize, SilverPrize, BronzePrize;

        /// <summary>
        /// 3 gold, 2 silver, 1 bronze, 0 none.
        /// </summary>
        public byte GetPlace(float _Time)
        {
            if (_Time < GoldTime) return 3;
            if (_Time < SilverTime) return 2;
            if (_Time < BronzeTime) return 1;
            return 0;
        }

        /// <summary>
        /// Money for a new record: the prize of every medal _NewTime wins that the old best
        /// (0 when there is none) had not won.
        /// </summary>
        public int Prize(float _NewTime, float _OldBest)
        {
            int Money = 0;
            byte OldPlace = _OldBest > 0 ? GetPlace(_OldBest) : (byte)0;
            byte NewPlace = GetPlace(_NewTime);
            if (NewPlace >= 1 && OldPlace < 1) Money += BronzePrize;
            if (NewPlace >= 2 && OldPlace < 2) Money += SilverPrize;
            if (NewPlace >= 3 && OldPlace < 3) Money += GoldPrize;
            return Money;
        }
    }
}
