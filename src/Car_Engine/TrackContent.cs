// SKELETON (compile only): issue 4 replaces this file.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Car_Engine
{
    public class TrackContent
    {
        public TrackContent(GraphicsDevice _GraphicsDevice, ContentManager _Content, Effect _MapEffect) { throw new NotImplementedException(); }
    }
}
