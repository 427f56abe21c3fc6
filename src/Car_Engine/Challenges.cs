/*
 * Defines a fixed list of race challenges. Each is a plain record of a map number, a car number, a
 * lap count, a direction flag, three target times, and optional size and engine settings. The
 * Challenges constructor fills the list in a fixed order, so each challenge's position in
 * LChallenges is its index.
 */
using System.Collections.Generic;

namespace Car_Engine
{
    public class Challenge
    {
        
        public int Map;
        public int Car;
        public int Laps;
        public bool Forward;
        public float TargetTime1;
        public float TargetTime2;
        public float TargetTime3;
        public float SizeHeight = 1;
        public float SizeHorizontal = 1;
        public float EnginePower = -1;
        /// <summary>
        /// Only the last three parameters are optional, defaulting to 1, 1 and -1.
        /// </summary>
        public Challenge(int  _Map,int _Car,int _Laps,bool _Forward,float _TargetTime1,float _TargetTime2,float _TargetTime3, float _SizeHeight = 1, float _SizeHorizontal = 1, float _EnginePower = -1)
        {
            Map = _Map;
            Car = _Car;
            Laps = _Laps;
            Forward = _Forward;
            TargetTime1 = _TargetTime1;
            TargetTime2 = _TargetTime2;
            TargetTime3 = _TargetTime3;

            SizeHeight = _SizeHeight;
            SizeHorizontal = _SizeHorizontal;
            EnginePower = _EnginePower;
        }
    }
    public class Challenges
    {
        /// <summary>
        /// The constructor adds 21 entries.
        /// </summary>
        public List<Challenge> LChallenges = new List<Challenge>();
        public Challenges()
        {
            // Arguments run: map, car, laps, forward, three target times, SizeHeight,
            // SizeHorizontal. This entry is map 0, car 0, one lap, forward, first target 125, both
            // sizes 2. Car numbers across the list stay within 0 to 3, matching the four cars in
            // Cars, and no entry passes _EnginePower, so all keep -1.
            LChallenges.Add(new Challenge(0, 0, 1, true, 125, 115, 115,2,2));
            LChallenges.Add(new Challenge(0, 1, 1, true, 115, 115, 115,2,2));
            LChallenges.Add(new Challenge(0, 0, 1, false,  90, 115, 115,1,1));
            LChallenges.Add(new Challenge(0, 1, 1, true ,  85, 115, 115,1,1));
            //------------------------------------------------------------
            LChallenges.Add(new Challenge(1, 1, 1, true, 143, 115, 115,2,2));
            LChallenges.Add(new Challenge(1, 0, 1, true, 112, 115, 115,1,1));
            LChallenges.Add(new Challenge(1, 2, 1, false, 100, 115, 115,1,1));
            //--------------------------------------
            LChallenges.Add(new Challenge(2, 0, 1, true, 122, 115, 115, 2, 2));
            LChallenges.Add(new Challenge(2, 2, 1, true, 119, 115, 115, 2, 2));
            LChallenges.Add(new Challenge(2, 1, 1, false, 90, 115, 115, 1, 1));
            //-----------------------------------
            LChallenges.Add(new Challenge(0, 2, 2, true,  230, 115, 115, 1, 2));
            //------------------------------------
            LChallenges.Add(new Challenge(3, 1, 1, false, 183, 115, 115, 2, 2));
            // This is the only entry with a size below 1: SizeHeight 0.7 with SizeHorizontal 1.
            LChallenges.Add(new Challenge(3, 2, 1, true, 122, 115, 115, 0.7f, 1));
            LChallenges.Add(new Challenge(3, 0, 1, true, 210, 115, 115, 2, 2));
            //----------------------------
            LChallenges.Add(new Challenge(1, 3, 1, false, 120, 115, 115, 2, 2));
            LChallenges.Add(new Challenge(0, 3, 1, true, 95, 115, 115, 2, 2));
            //--------------------------
            LChallenges.Add(new Challenge(4, 1, 1, true, 92, 115, 115, 2, 2));
            LChallenges.Add(new Challenge(4, 2, 1, false, 95, 115, 115, 2, 2));
            // This is one of the multi-lap entries, with 2 laps. The others use 2 and 3 laps with
            // longer first targets, such as 230 and 255.
            LChallenges.Add(new Challenge(4, 0, 2, true, 130, 115, 115, 1, 1));
            //---------------------------
            LChallenges.Add(new Challenge(2, 1, 3, true, 255, 115, 115, 1,1));
            //----------------------
            LChallenges.Add(new Challenge(0, 2, 2, false, 222, 115, 115, 2, 2));
        }
    }

}
