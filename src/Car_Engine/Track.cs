// SKELETON (compile only): issue 4 replaces this file.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Car_Engine
{
    public class TrackOptions
    {
        public Vector3 SunPosition;
        public Color SunColor;
    }

    public class Track
    {
        public int Width, Height;
        public float MeterInPixel;
        public float H;
        public List<Checkpoint> Checkpoints = new List<Checkpoint>();
        public TrackOptions Options = new TrackOptions();
        public Texture2D MiniMap;
        public List<List<MapObject>> Objects = new List<List<MapObject>>();

        public Track(string _Name, GraphicsDevice _GraphicsDevice, SpriteBatch _SpriteBatch, Options _Options, ContentManager _Content, TrackContent _TrackContent, float _SizeHeight, float _SizeHorizontal) { throw new NotImplementedException(); }
        public float GetHeigh(Vector2 _Pos) { throw new NotImplementedException(); }
        public Vector3 GetNormal(Vector2 _Pos) { throw new NotImplementedException(); }
        public int GetMaterial(Vector2 _Pos) { throw new NotImplementedException(); }
        public float GetShadow(Vector2 _Pos) { throw new NotImplementedException(); }
        public void SetCarToStart(CarPhysics _Physics, bool _Forward) { throw new NotImplementedException(); }
        public void Draw(Matrix _View, Matrix _Proj, bool _Textured) { throw new NotImplementedException(); }
        public void DrawReflections(Matrix _View, Matrix _Proj, bool _Textured, Effect _Effect) { throw new NotImplementedException(); }
        public void BeginDrawTrace() { throw new NotImplementedException(); }
        public void DrawTrace(Car _Car, Texture2D _Texture) { throw new NotImplementedException(); }
        public void EndDrawTrace() { throw new NotImplementedException(); }
        public void ResetTrace() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }
}
