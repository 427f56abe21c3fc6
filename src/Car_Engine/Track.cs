using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using AndroidFileIO;
using Data_Helper;

namespace Car_Engine
{
    /// <summary>
    /// The track's own settings, read from its file.
    /// </summary>
    public class TrackOptions
    {
        /// <summary>
        /// Unit vector toward the sun.
        /// </summary>
        public Vector3 SunPosition;
        public Color SunColor;
    }

    /// <summary>
    /// One loaded track: a height map and a material map of Width x Height map pixels,
    /// MeterInPixel metres apart, with heights from 0 to H metres. World X, Y are metres from map
    /// pixel (0, 0) and Z is up.
    /// </summary>
    public class Track
    {
        public int Width, Height;
        public float MeterInPixel;
        public float H;
        public List<Checkpoint> Checkpoints = new List<Checkpoint>();
        public TrackOptions Options = new TrackOptions();
        public Texture2D MiniMap;
        public List<List<MapObject>> Objects = new List<List<MapObject>>();

        /// <summary>
        /// Heights in metres and material codes, one per map pixel, row by row.
        /// </summary>
        float[] Heights;
        byte[] Materials;

        GraphicsDevice GraphicsDevice;
        SpriteBatch SpriteBatch;
        Options EngineOptions;
        TrackContent TrackContent;
        BasicEffect BasicEffect;

        VertexBuffer Vertices;
        IndexBuffer Indices;
        /// <summary>
        /// Map pixels between mesh vertices, the TrackQualityLavel the mesh was built with.
        /// </summary>
        int MeshStep;

        /// <summary>
        /// Wheel traces, TraceScale texels per map pixel.
        /// </summary>
        RenderTarget2D Trace;
        const int TraceScale = 4;

        /// <summary>
        /// Reads Content/Tracks/_Name.rgt: a gzip of length-prefixed blocks (DataHalper's
        /// ArrayFromListArray). Block 0: Width, Height, sun direction (3 floats) and sun colour;
        /// 1: heights, 16 bits a map pixel, 65535 being H; 2: materials, a byte a map pixel;
        /// 3: checkpoints, P1 and P2 in map pixels as 4 floats each; 4 and on: the object lists,
        /// flags first, each object packed as MapObject reads it.
        /// </summary>
        public Track(string _Name, GraphicsDevice _GraphicsDevice, SpriteBatch _SpriteBatch, Options _Options, ContentManager _Content, TrackContent _TrackContent, float _SizeHeight, float _SizeHorizontal)
        {
            GraphicsDevice = _GraphicsDevice;
            SpriteBatch = _SpriteBatch;
            EngineOptions = _Options;
            TrackContent = _TrackContent;
            MeterInPixel = _SizeHorizontal;
            H = 150 * _SizeHeight;

            List<byte[]> Data = DataHalper.ListArrayFromArray(DataHalper.DecompressArrayToArray(DataHalperAndroid.ReadFile("Content/Tracks/" + _Name + ".rgt")));

            Width = BitConverter.ToInt32(Data[0], 0);
            Height = BitConverter.ToInt32(Data[0], 4);
            Options.SunPosition = new Vector3(BitConverter.ToSingle(Data[0], 8), BitConverter.ToSingle(Data[0], 12), BitConverter.ToSingle(Data[0], 16));
            Options.SunColor = new Color(Data[0][20], Data[0][21], Data[0][22], Data[0][23]);

            Heights = new float[Width * Height];
            for (int i = 0; i < Heights.Length; i++)
                Heights[i] = BitConverter.ToUInt16(Data[1], i * 2) / 65535f * H;
            Materials = Data[2];

            for (int i = 0; i < Data[3].Length; i += 16)
                Checkpoints.Add(new Checkpoint(
                    new Vector2(BitConverter.ToSingle(Data[3], i), BitConverter.ToSingle(Data[3], i + 4)) * MeterInPixel,
                    new Vector2(BitConverter.ToSingle(Data[3], i + 8), BitConverter.ToSingle(Data[3], i + 12)) * MeterInPixel));

            for (int l = 4; l < Data.Count; l++)
            {
                var List = new List<MapObject>();
                for (int i = 0; i < Data[l].Length; i += 4)
                    List.Add(new MapObject(Data[l], i));
                Objects.Add(List);
            }

            // The minimap is the material map in the materials' colours.
            Color[] Colors = new Color[Width * Height];
            for (int i = 0; i < Colors.Length; i++)
                Colors[i] = TrackContent.MaterialColors[Materials[i]];
            MiniMap = new Texture2D(GraphicsDevice, Width, Height);
            MiniMap.SetData(Colors);

            BasicEffect = new BasicEffect(GraphicsDevice);
            Trace = new RenderTarget2D(GraphicsDevice, Width * TraceScale, Height * TraceScale, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            ResetTrace();
        }

        /// <summary>
        /// Height of map pixel (_X, _Y), clamped to the map.
        /// </summary>
        float Pixel(int _X, int _Y)
        {
            _X = Math.Max(0, Math.Min(Width - 1, _X));
            _Y = Math.Max(0, Math.Min(Height - 1, _Y));
            return Heights[_X + _Y * Width];
        }

        /// <summary>
        /// Ground height in metres, interpolated between the four nearest map pixels.
        /// </summary>
        public float GetHeigh(Vector2 _Pos)
        {
            float X = Math.Max(0, Math.Min(Width - 1, _Pos.X / MeterInPixel));
            float Y = Math.Max(0, Math.Min(Height - 1, _Pos.Y / MeterInPixel));
            int IX = (int)X, IY = (int)Y;
            X -= IX;
            Y -= IY;
            return MathHelper.Lerp(
                MathHelper.Lerp(Pixel(IX, IY), Pixel(IX + 1, IY), X),
                MathHelper.Lerp(Pixel(IX, IY + 1), Pixel(IX + 1, IY + 1), X), Y);
        }

        /// <summary>
        /// Unit normal pointing up, from the height differences half a map pixel either side.
        /// </summary>
        public Vector3 GetNormal(Vector2 _Pos)
        {
            float D = MeterInPixel / 2;
            Vector3 Normal = new Vector3(
                GetHeigh(_Pos - new Vector2(D, 0)) - GetHeigh(_Pos + new Vector2(D, 0)),
                GetHeigh(_Pos - new Vector2(0, D)) - GetHeigh(_Pos + new Vector2(0, D)),
                2 * D);
            Normal.Normalize();
            return Normal;
        }

        /// <summary>
        /// Material code of the nearest map pixel: 0 water, 1 and 3 dust, 2 and 5 dirt, 4 grass.
        /// </summary>
        public int GetMaterial(Vector2 _Pos)
        {
            int X = Math.Max(0, Math.Min(Width - 1, (int)Math.Round(_Pos.X / MeterInPixel)));
            int Y = Math.Max(0, Math.Min(Height - 1, (int)Math.Round(_Pos.Y / MeterInPixel)));
            return Materials[X + Y * Width];
        }

        /// <summary>
        /// Height above which the point sees the sun: walking toward the sun a map pixel at a
        /// time, the highest ground met, lowered by the sun's slope over the distance walked.
        /// </summary>
        public float GetShadow(Vector2 _Pos)
        {
            Vector2 Step = new Vector2(Options.SunPosition.X, Options.SunPosition.Y);
            float Shadow = GetHeigh(_Pos);
            if (Step == Vector2.Zero) return Shadow;
            float Slope = Options.SunPosition.Z / Step.Length() * MeterInPixel;
            Step.Normalize();
            Step *= MeterInPixel;
            for (int i = 1; i < Math.Max(Width, Height); i++)
                Shadow = Math.Max(Shadow, GetHeigh(_Pos + Step * i) - Slope * i);
            return Shadow;
        }

        /// <summary>
        /// Puts the car at rest 5 m before checkpoint 0, its wheels on the ground, heading across
        /// the checkpoint forward or the other way.
        /// </summary>
        public void SetCarToStart(CarPhysics _Physics, bool _Forward)
        {
            Vector2 Direction = _Forward ? Checkpoints[0].Direction : -Checkpoints[0].Direction;
            Vector2 Pos = Checkpoints[0].Pos - Direction * 5;

            // The lowest wheel point, without suspension, is set on the ground.
            float Lift = 0;
            for (int i = 0; i < _Physics.Elements.Count; i++)
                Lift = Math.Max(Lift, -_Physics.Elements[i].Position.Z);

            _Physics.CarRotation = Matrix.CreateRotationZ((float)Math.Atan2(Direction.Y, Direction.X));
            _Physics.Position = new Vector3(Pos, GetHeigh(Pos) + Lift);
            _Physics.VelocityZero();
            _Physics.AfterPhysicsUpdate();
        }

        /// <summary>
        /// Builds the terrain mesh in map units (X, Y in map pixels, Z from 0 to 1), a vertex every
        /// _Step map pixels; the world matrix scales it to metres.
        /// </summary>
        void CreateMesh(int _Step)
        {
            if (Vertices != null) Vertices.Dispose();
            if (Indices != null) Indices.Dispose();
            MeshStep = _Step;

            int CX = (Width - 1) / _Step + 1, CY = (Height - 1) / _Step + 1;
            var Vertex = new VertexPositionNormalTexture[CX * CY];
            for (int y = 0; y < CY; y++)
                for (int x = 0; x < CX; x++)
                {
                    int PX = Math.Min(x * _Step, Width - 1), PY = Math.Min(y * _Step, Height - 1);
                    Vector2 Pos = new Vector2(PX, PY) * MeterInPixel;
                    // A normal in metres becomes one in map units when scaled like positions.
                    Vertex[x + y * CX] = new VertexPositionNormalTexture(
                        new Vector3(PX, PY, Pixel(PX, PY) / H),
                        GetNormal(Pos) * new Vector3(MeterInPixel, MeterInPixel, H),
                        new Vector2((float)PX / Width, (float)PY / Height));
                }

            var Index = new int[(CX - 1) * (CY - 1) * 6];
            int n = 0;
            for (int y = 0; y < CY - 1; y++)
                for (int x = 0; x < CX - 1; x++)
                {
                    int i = x + y * CX;
                    Index[n++] = i; Index[n++] = i + 1; Index[n++] = i + CX;
                    Index[n++] = i + 1; Index[n++] = i + CX + 1; Index[n++] = i + CX;
                }

            Vertices = new VertexBuffer(GraphicsDevice, typeof(VertexPositionNormalTexture), Vertex.Length, BufferUsage.WriteOnly);
            Vertices.SetData(Vertex);
            Indices = new IndexBuffer(GraphicsDevice, IndexElementSize.ThirtyTwoBits, Index.Length, BufferUsage.WriteOnly);
            Indices.SetData(Index);
        }

        void DrawMesh()
        {
            GraphicsDevice.SetVertexBuffer(Vertices);
            GraphicsDevice.Indices = Indices;
            GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Indices.IndexCount / 3);
        }

        /// <summary>
        /// Draws the terrain, with the map effect when _Textured and map texturing is on, else
        /// with a BasicEffect lit by the sun and coloured by the minimap; then lays the wheel
        /// traces over it.
        /// </summary>
        public void Draw(Matrix _View, Matrix _Proj, bool _Textured)
        {
            if (MeshStep != EngineOptions.TrackQualityLavel) CreateMesh(EngineOptions.TrackQualityLavel);

            Matrix World = Matrix.CreateScale(new Vector3(MeterInPixel, MeterInPixel, H));
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            if (_Textured && EngineOptions.MapTexturing && TrackContent.MapEffect != null)
            {
                Effect Effect = TrackContent.MapEffect;
                Effect.Parameters["WVP"].SetValue(World * _View * _Proj);
                Effect.Parameters["World"].SetValue(World);
                Effect.Parameters["Material"].SetValue(MiniMap);
                for (int i = 0; i < TrackContent.Textures.Count; i++)
                    Effect.Parameters["Texture" + i].SetValue(TrackContent.Textures[i]);
                Effect.CurrentTechnique.Passes[0].Apply();
            }
            else
            {
                BasicEffect.World = World;
                BasicEffect.View = _View;
                BasicEffect.Projection = _Proj;
                BasicEffect.Texture = MiniMap;
                BasicEffect.TextureEnabled = true;
                BasicEffect.LightingEnabled = true;
                BasicEffect.AmbientLightColor = Vector3.One * 0.4f;
                BasicEffect.DirectionalLight0.Enabled = true;
                BasicEffect.DirectionalLight0.Direction = -Options.SunPosition;
                BasicEffect.DirectionalLight0.DiffuseColor = Options.SunColor.ToVector3() * 0.7f;
                BasicEffect.DirectionalLight0.SpecularColor = Vector3.Zero;
                BasicEffect.CurrentTechnique.Passes[0].Apply();
            }
            DrawMesh();

            if (EngineOptions.DrawWheelsTrace)
            {
                BasicEffect.World = World;
                BasicEffect.View = _View;
                BasicEffect.Projection = _Proj;
                BasicEffect.Texture = Trace;
                BasicEffect.TextureEnabled = true;
                BasicEffect.LightingEnabled = false;
                BasicEffect.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                DrawMesh();
            }
        }

        /// <summary>
        /// Draws the terrain with the reflections effect as the caller has set it up.
        /// </summary>
        public void DrawReflections(Matrix _View, Matrix _Proj, bool _Textured, Effect _Effect)
        {
            _Effect.CurrentTechnique.Passes[0].Apply();
            DrawMesh();
        }

        public void BeginDrawTrace()
        {
            GraphicsDevice.SetRenderTarget(Trace);
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.CreateScale(TraceScale / MeterInPixel));
        }

        /// <summary>
        /// Stamps _Texture, 0.4 by 0.25 m, under every wheel of the car that touches the ground.
        /// </summary>
        public void DrawTrace(Car _Car, Texture2D _Texture)
        {
            CarPhysics Physics = _Car.Physics;
            for (int i = 0; i < Physics.Elements.Count; i++)
                if (!Physics.Elements[i].Frame && !Physics.Elements[i].Fly)
                    SpriteBatch.Draw(_Texture, Physics.GetWheelPosition2D(i), null, Color.Black * 0.3f, Physics.CarRotationZ,
                        new Vector2(_Texture.Width, _Texture.Height) / 2, new Vector2(0.4f / _Texture.Width, 0.25f / _Texture.Height), SpriteEffects.None, 0);
        }

        public void EndDrawTrace()
        {
            SpriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        public void ResetTrace()
        {
            GraphicsDevice.SetRenderTarget(Trace);
            GraphicsDevice.Clear(Color.Transparent);
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Frees what the track made on the GPU; TrackContent keeps its own.
        /// </summary>
        public void Dispose()
        {
            if (Vertices != null) Vertices.Dispose();
            if (Indices != null) Indices.Dispose();
            MiniMap.Dispose();
            Trace.Dispose();
            BasicEffect.Dispose();
        }
    }
}
