/*
 * Draws camera-facing textured quads for map objects, flags, particles and plain point lists using
 * the XNA Framework graphics API. The constructor loads the textures, creates the two effects and
 * preallocates two 6000-vertex arrays whose texture coordinates are set once. Each draw method
 * then rewrites only the positions (and colors) of as many quads as it needs and sends them in a
 * single DrawUserPrimitives call. The methods share these arrays and the AlphaTestEffect, so each
 * one sets its own view, projection, texture and device states instead of relying on an earlier
 * call. Map objects with T above 100 are drawn by DrawObjects, and those with T up to 100 by
 * DrawFlags.
 */
namespace Car_Engine {
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
//-----------------------------------------------------------------------------
public class SpriteRender {
    //-------------------------------------------------------------------------

    VertexBuffer              Sprite;

    /// <summary>
    /// Scratch array of 1000 quads (6 vertices each), shared by DrawObjects and the point-list
    /// Draw; per call only positions are rewritten, and the texture coordinates stay as the
    /// constructor set them.
    /// </summary>
    VertexPositionTexture[]   VertexPT;
    /// <summary>
    /// Colored counterpart, shared by DrawFlags and the particle Draw; each call overwrites what
    /// the previous one wrote.
    /// </summary>
    VertexPositionColorTexture[]   VertexPCT;
    Texture2D                 Flag;
    Texture2D                 Dust;

  
    GraphicsDevice            GraphicsDevice;
    /// <summary>
    /// Indexed by the _Texture argument of DrawObjects in load order: the five trees at 0 to 4,
    /// Column at 5, Cone at 6.
    /// </summary>
    List<Texture2D>          MapObjectsTextures = new List<Texture2D>();



    /// <summary>
    /// Alpha-tested effect used for objects, flags and particles; ReferenceAlpha decides which
    /// texels are dropped, so each method sets it again.
    /// </summary>
    AlphaTestEffect           Effect;
    /// <summary>
    /// Used only by the point-list Draw.
    /// </summary>
    BasicEffect               BasicEffect;


    Options                   Options;
    public SpriteRender(Options _Options, GraphicsDevice _GraphicsDevice, ContentManager _Content) {
        Options = _Options;
        GraphicsDevice = _GraphicsDevice;
        Flag = _Content.Load<Texture2D>("Flag");


        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Tree0"));
        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Tree1"));
        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Tree2"));
        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Tree3"));
        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Tree4"));
        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Column"));
        MapObjectsTextures.Add(_Content.Load<Texture2D>("MapObjects\\Cone"));
        
        Dust       = _Content.Load<Texture2D>("Particals\\Dust");


        Effect      = new AlphaTestEffect(GraphicsDevice);
        BasicEffect = new BasicEffect(GraphicsDevice);


        // Template quad of two triangles, 1 wide in Y and 1 high in Z, standing on z = 0; V = 1 at
        // the base keeps the texture upright.
        var _Sprite = new VertexPositionTexture[6];
        float Size = 0.5f;
        _Sprite[0] = new VertexPositionTexture(new Vector3(0, -Size, 0), new Vector2(0, 1));
        _Sprite[1] = new VertexPositionTexture(new Vector3(0, Size, 0), new Vector2(1, 1));
        _Sprite[2] = new VertexPositionTexture(new Vector3(0, -Size, 1), new Vector2(0, 0));

        _Sprite[3] = new VertexPositionTexture(new Vector3(0, -Size, 1), new Vector2(0, 0));
        _Sprite[4] = new VertexPositionTexture(new Vector3(0, Size, 1), new Vector2(1, 0));
        _Sprite[5] = new VertexPositionTexture(new Vector3(0, Size, 0), new Vector2(1, 1));


        // Uploads the template once into a write-only GPU buffer.
        Sprite = new VertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), _Sprite.Length, BufferUsage.WriteOnly);
        Sprite.SetData<VertexPositionTexture>(_Sprite);


        // 6000 vertices means 1000 quads per call; DrawObjects and the particle Draw stop adding
        // quads at this limit.
        VertexPT = new VertexPositionTexture[6000];

        // Fixed UV pattern: vertices 0, 1 and 5 get V = 1 (base) and 2, 3 and 4 get V = 0 (top),
        // so later positions must place 0, 1, 5 low and 2, 3, 4 high.
        for (int i = 0; i < VertexPT.Length / 6; i++) {
            VertexPT[i * 6] = new VertexPositionTexture(new Vector3(), new Vector2(0, 1));
            VertexPT[i * 6 + 1] = new VertexPositionTexture(new Vector3(), new Vector2(1, 1));
            VertexPT[i * 6 + 2] = new VertexPositionTexture(new Vector3(), new Vector2(0, 0));
            VertexPT[i * 6 + 3] = new VertexPositionTexture(new Vector3(), new Vector2(0, 0));
            VertexPT[i * 6 + 4] = new VertexPositionTexture(new Vector3(), new Vector2(1, 0));
            VertexPT[i * 6 + 5] = new VertexPositionTexture(new Vector3(), new Vector2(1, 1));
        }
        // Same layout starting white; DrawFlags and the particle Draw overwrite the color per
        // quad.
        VertexPCT = new VertexPositionColorTexture[6000];
        for (int i = 0; i < VertexPT.Length / 6; i++) {
            VertexPCT[i * 6] = new VertexPositionColorTexture(new Vector3(), Color.White, new Vector2(0, 1));
            VertexPCT[i * 6 + 1] = new VertexPositionColorTexture(new Vector3(), Color.White, new Vector2(1, 1));
            VertexPCT[i * 6 + 2] = new VertexPositionColorTexture(new Vector3(), Color.White, new Vector2(0, 0));
            VertexPCT[i * 6 + 3] = new VertexPositionColorTexture(new Vector3(), Color.White, new Vector2(0, 0));
            VertexPCT[i * 6 + 4] = new VertexPositionColorTexture(new Vector3(), Color.White, new Vector2(1, 0));
            VertexPCT[i * 6 + 5] = new VertexPositionColorTexture(new Vector3(), Color.White, new Vector2(1, 1));
        }
    }


    //-------------------------------------------------------------------------
    public void DrawObjects(List<MapObject> _Objects, Track _Track,  Matrix _View, Matrix _Proj,BoundingFrustum _CameraFrustum, int _Texture) {

        // Index out of range skips drawing, e.g. _Texture = 7 with seven loaded textures returns
        // at once.
        if (MapObjectsTextures.Count <= _Texture) return;

        Effect.View = _View;
        Effect.Projection = _Proj;
        Effect.VertexColorEnabled = false;
        // Alpha testing lets cut-out texels be dropped while depth writes and opaque blending stay
        // on, so these quads need no sorting.
        Effect.ReferenceAlpha = 100;
        Effect.Texture = MapObjectsTextures[_Texture];

        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        GraphicsDevice.RasterizerState = RasterizerState.CullNone;
        GraphicsDevice.BlendState = BlendState.Opaque;
        GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

        // Camera world position: the inverse view matrix maps the view-space origin back to world
        // space.
        var CameraPosition = Vector3.Transform(Vector3.Zero,Matrix.Invert(_View));
        Vector3 Size = new Vector3(3,3,10);

        int Count = 0;

        for (int i = 0; i < _Objects.Count; i++) {
            var Object = _Objects[i];

            // Grid coordinates are scaled to world units, and the base sits 0.5 below the terrain
            // so the quad foot sinks into the ground.
            Vector3 Pos = new Vector3(Object.X, Object.Y, 0) * _Track.MeterInPixel;
            Pos.Z = _Track.GetHeigh(new Vector2(Pos.X, Pos.Y))  - 0.5f;
           
            // Size varies with list index: the factor 5 + i % 8 runs from 5 to 12, e.g. i = 3
            // gives (20, 20, 80).
            Size =new Vector3(2.5f, 2.5f, 10) * (5 + i % 8);

            // Type 254 becomes a thin quad about 0.083 wide and 1.33 high, raised 0.4.
            if (Object.T == 254) {
                Size = new Vector3(0.125f, 0.125f , 2 ) / 1.5f;
                Pos.Z = Pos.Z + 0.4f;
            }
            // Type 253 becomes 1 wide and 2 high, raised 0.55.
            if (Object.T == 253) {
                Size = new Vector3(1f, 1f ,2);
                Pos.Z = Pos.Z + 0.55f;
            }
            // Box spans ±Size.X and ±Size.Y and rises from the base to Size.Z; objects outside the
            // frustum are skipped before any vertex is written.
            var Box = new BoundingBox(Pos - new Vector3(Size.X, Size.Y, 0), Pos + Size);
            if (_CameraFrustum.Intersects(Box)) {
                // The camera-to-object direction is flattened to the ground plane; its
                // perpendicular becomes the quad's horizontal axis, so the quad turns about the
                // vertical to face the camera while staying upright.
                var Direct =  Pos - CameraPosition;
                Direct.Z = 0;
                Direct.Normalize();

                var VectorRight2D = new Vector2(-Direct.Y, Direct.X) * Size.X;

                // Only types above 100 are drawn, and only when map objects are enabled in
                // Options; the test Count*6+5 < 6000 stops at 1000 quads and leaves later objects
                // out.
                if (Object.T > 100 && Options.MapObjects)
                    if (Count * 6 + 5 < VertexPT.Length) {
                        // Base vertices 0, 1 and 5 at z = 0, top vertices 2, 3 and 4 at Size.Z,
                        // matching the fixed UVs.
                        VertexPT[Count * 6].Position = new Vector3(-VectorRight2D, 0) + Pos;
                        VertexPT[Count * 6 + 1].Position = new Vector3(VectorRight2D, 0) + Pos;
                        VertexPT[Count * 6 + 2].Position = new Vector3(-VectorRight2D, Size.Z) + Pos;
                        VertexPT[Count * 6 + 3].Position = new Vector3(-VectorRight2D, Size.Z) + Pos;
                        VertexPT[Count * 6 + 4].Position = new Vector3(VectorRight2D, Size.Z) + Pos;
                        VertexPT[Count * 6 + 5].Position = new Vector3(VectorRight2D, 0) + Pos;
                        Count++;
                    }
            }
        }

        // Two triangles per quad; every accepted object is drawn with the one texture chosen by
        // _Texture.
        Effect.CurrentTechnique.Passes[0].Apply();
        if (Count != 0)
            Effect.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, VertexPT, 0, Count * 2);
    }

    /// <summary>
    /// Builds one colored flag quad for each object with T up to 100, with no frustum test and no
    /// Options check.
    /// </summary>
    public void DrawFlags(List<MapObject> _Objects, Track _Track, Matrix _View, Matrix _Proj) {

        Effect.View = _View;
        Effect.Projection = _Proj;
        Effect.ReferenceAlpha = 100;


        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        GraphicsDevice.RasterizerState = RasterizerState.CullNone;
        GraphicsDevice.BlendState = BlendState.Opaque;
        GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

        var CameraPosition = Vector3.Transform(Vector3.Zero, Matrix.Invert(_View));
        Vector3 Size = new Vector3(3, 3, 10);


        int Count = 0;

        for (int i = 0; i < _Objects.Count; i++) {
            var Object = _Objects[i];

            Vector3 Pos = new Vector3(Object.X, Object.Y, 0) * _Track.MeterInPixel;
            Pos.Z = _Track.GetHeigh(new Vector2(Pos.X, Pos.Y)) - 0.5f;

            var Direct = Pos - CameraPosition;
            Direct.Z = 0;
            Direct.Normalize();
            var VectorRight2D = new Vector2(-Direct.Y, Direct.X);
            if (Object.T <= 100) {
                int T = Object.T;
                // Types 1 and 2 share one color.
                if (T == 2) T = 1;
                // Color comes from the type through three moduli, e.g. T = 1 gives (57, 210, 123).
                var Color = new Color(T * 12345 % 256, T * 1234 % 256, T * 123 % 256);

                // Fixed 6 wide and 22 high; here the unit vector is scaled by Size component-wise,
                // whereas DrawObjects scales the right vector beforehand.
                Size = new Vector3(3, 3, 22);
                VertexPCT[Count * 6].Position = new Vector3(-VectorRight2D, 0) * Size + Pos;
                VertexPCT[Count * 6 + 1].Position = new Vector3(VectorRight2D, 0) * Size + Pos;
                VertexPCT[Count * 6 + 2].Position = new Vector3(-VectorRight2D, 1) * Size + Pos;
                VertexPCT[Count * 6 + 3].Position = new Vector3(-VectorRight2D, 1) * Size + Pos;
                VertexPCT[Count * 6 + 4].Position = new Vector3(VectorRight2D, 1) * Size + Pos;
                VertexPCT[Count * 6 + 5].Position = new Vector3(VectorRight2D, 0) * Size + Pos;

                VertexPCT[Count * 6].Color = Color;
                VertexPCT[Count * 6 + 1].Color = Color;
                VertexPCT[Count * 6 + 2].Color = Color;
                VertexPCT[Count * 6 + 3].Color = Color;
                VertexPCT[Count * 6 + 4].Color = Color;
                VertexPCT[Count * 6 + 5].Color = Color;
                Count++;
            }
        }

        // Vertex color tints the flag texture; DrawObjects sets this back to false.
        Effect.VertexColorEnabled = true;
        Effect.Texture = Flag;
        Effect.CurrentTechnique.Passes[0].Apply();

        if (Count != 0)
            Effect.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, VertexPCT, 0, Count * 2);
    }

    /// <summary>
    /// Particle overload that uses the Dust texture.
    /// </summary>
    public void Draw(Particals _Particals, Track _Track,  Matrix _View, Matrix _Proj) {
        Draw(_Particals, _Track, _View, _Proj, Dust);
    }

    public void Draw(Particals _Particals, Track _Track, Matrix _View, Matrix _Proj, Texture2D _Texture) {

        Effect.View = _View;
        Effect.Projection = _Proj;
        Effect.VertexColorEnabled = true;
        // With reference 0 almost every texel passes; AlphaBlend with DepthRead tests against
        // scene depth without writing it, so overlapping translucent particles don't hide each
        // other.
        Effect.ReferenceAlpha = 0;
        Effect.Texture = _Texture;
        Effect.DiffuseColor = new Vector3(1, 0.95f, 0.9f);

        GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
        GraphicsDevice.RasterizerState = RasterizerState.CullNone;
        GraphicsDevice.BlendState = BlendState.AlphaBlend;
        GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

        var CameraPosition = Vector3.Transform(Vector3.Zero, Matrix.Invert(_View));
        int i = 0;
        foreach (var Partical in _Particals.ParticalsList) {
            Vector3 Pos = Partical.Position;

            // Size grows with age: half-width 0.7 at Time 0 and 1.7 at Time 1.
            float S = Partical.Time * 1f + 0.7f;

            // Opacity fades as the remaining life shrinks: 0.04 left gives sqrt(0.04)*1.5 = 0.3,
            // and anything from 1/9 up reaches the 0.5 cap.
            float A = (float)Math.Sqrt((Partical.LiveTime - Partical.Time)) * 1.5f;

            if (A > 0.5f) A = 0.5f;

            // Multiplying White scales all four channels, in line with the premultiplied
            // AlphaBlend state.
            var Color = Microsoft.Xna.Framework.Color.White * A;
            // Particle Z is treated as height above the terrain.
            Pos.Z = Pos.Z + _Track.GetHeigh(new Vector2(Pos.X , Pos.Y));
            var Direct = Pos - CameraPosition;

            // Shifts the quad 0.3 toward the camera along the full 3D direction, so the ground it
            // stands on is less likely to cut through it.
            Pos = Pos + Vector3.Normalize(-Direct)*.3f;

            Direct.Z = 0;
            Direct.Normalize();
            var VectorRight2D = new Vector2(-Direct.Y, Direct.X);
            VertexPCT[i * 6].Position = new Vector3(-VectorRight2D, 0) * S + Pos;
            VertexPCT[i * 6 + 1].Position = new Vector3(VectorRight2D, 0) * S + Pos;
            VertexPCT[i * 6 + 2].Position = new Vector3(-VectorRight2D, 1) * S + Pos;
            VertexPCT[i * 6 + 3].Position = new Vector3(-VectorRight2D, 1) * S + Pos;
            VertexPCT[i * 6 + 4].Position = new Vector3(VectorRight2D, 1) * S + Pos;
            VertexPCT[i * 6 + 5].Position = new Vector3(VectorRight2D, 0) * S + Pos;

            VertexPCT[i * 6].Color = Color;
            VertexPCT[i * 6 + 1].Color = Color;
            VertexPCT[i * 6 + 2].Color = Color;
            VertexPCT[i * 6 + 3].Color = Color;
            VertexPCT[i * 6 + 4].Color = Color;
            VertexPCT[i * 6 + 5].Color = Color;

            // Capacity check comes after writing: at i = 999 the loop breaks without incrementing,
            // so at most 999 quads are drawn.
            if (i * 6 + 6 >= VertexPCT.Length) break;
            i++;
        }

        Effect.CurrentTechnique.Passes[0].Apply();
        if(i!=0)
        Effect.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, VertexPCT, 0, i * 2);
    }


    //-------------------------------------------------------------------------
    public void Draw(List<Vector3> _Sprites, int _Count,float _Size, Texture2D _Texture, Matrix _View, Matrix _Proj) {
   

        // Fills one quad per entry in _Sprites but draws only the first _Count quads; returns when
        // either count is zero.
        if (_Sprites.Count == 0 || _Count == 0) return; 

        Vector3 Pos = Vector3.Transform(Vector3.Zero, Matrix.Invert(_View));
       // Orientation comes from the view matrix alone: Direct is replaced by this vector below, so
       // all points share one horizontal axis.
       Vector3 Right = Vector3.Transform(Vector3.UnitZ, Matrix.Transpose(_View));

       // Quads reach ±_Size horizontally and vertically around each point, centred on it rather
       // than standing on it.
       Vector3 Size = new Vector3(_Size);

       
       for (int i = 0; i < _Sprites.Count; i++) {
           Vector3 Pos2 = _Sprites[i];
           var Direct = Pos2 - Pos;
           Direct = Right;
           Direct.Z = 0;
           Direct.Normalize();

           
           var VectorRight2D = new Vector2(-Direct.Y, Direct.X);
            VertexPT[i*6].Position =     new Vector3( -VectorRight2D,-1) * Size + Pos2;
            VertexPT[i*6+1].Position = new Vector3( VectorRight2D,-1)  * Size + Pos2;
            VertexPT[i*6+2].Position = new Vector3( -VectorRight2D,1)  * Size + Pos2;

            VertexPT[i * 6 + 3].Position = new Vector3(-VectorRight2D, 1) * Size + Pos2;
            VertexPT[i * 6 + 4].Position = new Vector3(VectorRight2D, 1) * Size + Pos2;
            VertexPT[i * 6 + 5].Position = new Vector3(VectorRight2D, -1) * Size + Pos2;
       }

        // Plain textured BasicEffect; the device states set after Apply still take effect at the
        // draw call.
        BasicEffect.Texture = _Texture;
        BasicEffect.TextureEnabled = true;
        BasicEffect.World = Matrix.Identity;
        BasicEffect.View = _View;
        BasicEffect.Projection = _Proj;
      
        BasicEffect.CurrentTechnique.Passes[0].Apply();

        GraphicsDevice.BlendState = BlendState.AlphaBlend;
        GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
        GraphicsDevice.RasterizerState = RasterizerState.CullNone;
 
        // Two triangles for each of the first _Count quads.
        GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, VertexPT, 0, _Count * 2);
    }
    


    //-------------------------------------------------------------------------
}

//-----------------------------------------------------------------------------
}
