/*
 * Holds the shipped tracks as two parallel lists filled once in the constructor: index i of
 * TracksName is the track's file name and index i of TracksState holds that track's time trial.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Car_Engine
{
    /// <summary>
    /// The tracks that ship with the game: file names under Content/Tracks and, in the same
    /// order, their time-trial laps, medal times and prizes.
    /// </summary>
    public class Tracks
    {
        public List<string> TracksName = new List<string>();
        public List<TrackState> TracksState = new List<TrackState>();
        /// <summary>
        /// Counts names only; the constructor always adds a name and its state together, so both
        /// lists keep the same length.
        /// </summary>
        public int Count { get { return TracksName.Count; } }

        public Tracks(ContentManager _Content)
        {
            // GetPlace compares strictly, so on Valley a time of exactly 100 is silver; a first
            // time of 120 wins bronze and silver, and Prize pays 500 plus 1000, 1500.
            TracksName.Add("Valley"); TracksState.Add(new TrackState { Laps = 2, GoldTime = 100, SilverTime = 130, BronzeTime = 160, GoldPrize = 2000, SilverPrize = 1000, BronzePrize = 500 });
            TracksName.Add("Lake"); TracksState.Add(new TrackState { Laps = 1, GoldTime = 60, SilverTime = 70, BronzeTime = 90, GoldPrize = 3000, SilverPrize = 1500, BronzePrize = 750 });
            TracksName.Add("Canyon"); TracksState.Add(new TrackState { Laps = 2, GoldTime = 110, SilverTime = 140, BronzeTime = 170, GoldPrize = 4000, SilverPrize = 2000, BronzePrize = 1000 });
            TracksName.Add("Hills"); TracksState.Add(new TrackState { Laps = 1, GoldTime = 75, SilverTime = 95, BronzeTime = 120, GoldPrize = 5000, SilverPrize = 2500, BronzePrize = 1250 });
            TracksName.Add("Coast"); TracksState.Add(new TrackState { Laps = 1, GoldTime = 70, SilverTime = 85, BronzeTime = 110, GoldPrize = 6000, SilverPrize = 3000, BronzePrize = 1500 });
        }
    }
}
