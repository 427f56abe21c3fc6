// SKELETON (compile only): issue 4 replaces this file.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Car_Engine
{
    public class Tracks
    {
        public List<string> TracksName = new List<string>();
        public List<TrackState> TracksState = new List<TrackState>();
        public int Count { get { return TracksName.Count; } }

        public Tracks(ContentManager _Content) { throw new NotImplementedException(); }
    }
}
