/*
 * Lays a textured shadow under a car onto the track surface. Each call fades the shadow by the
 * car's height above the track. It builds a texture matrix from the car's heading and wheel
 * layout. It then refills a fixed grid of quads whose corners follow track heights and draws them
 * with alpha blending and no depth test. The vertex array is allocated once in the constructor and
 * reused on every call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Car_Engine
{
    public class CarShadow
    {
        public VertexPositionTexture[] Vertex;
        public BasicEffect BasicEffect;

        public GraphicsDevice GraphicsDevice;

        /// <summary>
        /// Size must stay fixed after construction, because Vertex is sized from it once. With 3,
        /// that is 3 * 3 quads * 6 = 54 vertices.
        /// </summary>
        public int Size = 3;

        public CarShadow(GraphicsDevice _GraphicsDevice)
        {
            this.Vertex = new VertexPositionTexture[Size * Size * 6];
            this.GraphicsDevice = _GraphicsDevice;
            this.BasicEffect = new BasicEffect(_GraphicsDevice);
        }
        public void DrawToTrack(Car _Car, Texture2D _Texture, Track _Track, Matrix _View, Matrix _Proj)
        {
            Vector2 center = new Vector2(_Car.Physics.Position.X, _Car.Physics.Position.Y);
            float angle = _Car.Physics.CarRotationZ + MathHelper.PiOver2;
            float size = 6;
            // This is the height above the track minus 0.5, so alpha = 1 - 0.2 * height. A car 3
            // units up gives height 2.5 and alpha 0.5. From 5.5 units up, alpha reaches 0 and
            // nothing is drawn. Below 0.5 units up, alpha passes 1 and is clamped.
            float height = _Car.Physics.Position.Z-_Track.GetHeigh(center)-0.5f;
            float alpha = 1 - height * 0.2f;
            if (alpha <= 0) return;
            if (alpha > 1) alpha = 1;
            float sizeWheelX = 0;
            float sizeWheelY = 0;
            float textureShift = 0;
            // Averages the absolute wheel offsets along X and Y. The signed X average, further
            // divided by size, becomes a texture shift along v.
            for (int i = 0; i < _Car.Physics.Wheels.Count; i++)
            {
                sizeWheelX += Math.Abs(_Car.Physics.Wheels[i].Position.X);
                sizeWheelY += Math.Abs(_Car.Physics.Wheels[i].Position.Y);
                textureShift += _Car.Physics.Wheels[i].Position.X;

            }
            sizeWheelX /= _Car.Physics.Wheels.Count;
            sizeWheelY /= _Car.Physics.Wheels.Count;
            textureShift /= _Car.Physics.Wheels.Count*size;
            // A larger factor makes the image cover less ground. sizeX grows as alpha falls, from
            // 1.25 / sizeWheelX at alpha 1 to 1.667 / sizeWheelX at alpha 0.5, so the shadow
            // shrinks as the car rises.
            float sizeX = 2.5f / (sizeWheelX* (alpha + 1));
            float sizeY = 0.8f / sizeWheelY;
            // Applied left to right to texture coordinates. It moves the centre to the origin,
            // turns by the heading plus a quarter turn, and scales u by sizeY and v by sizeX. It
            // then shifts v by textureShift and moves the centre back, so the image turns with the
            // car about the grid centre.
            Matrix TextureMatrix = Matrix.CreateTranslation(new Vector3(-0.5f, -0.5f, 0)) * Matrix.CreateRotationZ(-angle) *
                Matrix.CreateScale(new Vector3(sizeY, sizeX, 0))* Matrix.CreateTranslation(0,textureShift,0)*  Matrix.CreateTranslation(new Vector3(0.5f, 0.5f, 0));


            // The grid spans 6 x 6 world units, starting half a size below the car on both axes so
            // the car sits at its centre. Each cell covers 2 units and a third of the texture
            // range.
            float scale = size / Size;
            float textureScale = 1 / ((float)Size);
            center -= Vector2.One * 0.5f * size;

            for (int i = 0; i < Size; i++)
            {
                for (int j = 0; j < Size; j++)
                {
                    float lift = 0;

                    Vector2 posXY_00 = center + new Vector2(i, j) * scale;
                    Vector2 posXY_01 = center + new Vector2(i + 1, j) * scale;
                    Vector2 posXY_10 = center + new Vector2(i, j + 1) * scale;
                    Vector2 posXY_11 = center + new Vector2(i + 1, j + 1) * scale;

                    // Each corner takes the track height at its own XY, so the quads bend over the
                    // terrain.
                    Vector3 pos_00 = new Vector3(posXY_00, _Track.GetHeigh(posXY_00)+lift);
                    Vector3 pos_01 = new Vector3(posXY_01, _Track.GetHeigh(posXY_01) + lift);
                    Vector3 pos_10 = new Vector3(posXY_10, _Track.GetHeigh(posXY_10) + lift);
                    Vector3 pos_11 = new Vector3(posXY_11, _Track.GetHeigh(posXY_11) + lift);



                    posXY_00 = new Vector2(i, j) * textureScale;
                    posXY_01 = new Vector2(i + 1, j) * textureScale;
                    posXY_10 = new Vector2(i, j + 1) * textureScale;
                    posXY_11 = new Vector2(i + 1, j + 1) * textureScale;



                    posXY_00 = Vector2.Transform(posXY_00, TextureMatrix);
                    posXY_01 = Vector2.Transform(posXY_01, TextureMatrix);
                    posXY_10 = Vector2.Transform(posXY_10, TextureMatrix);
                    posXY_11 = Vector2.Transform(posXY_11, TextureMatrix);

                    // Each cell owns six slots starting at (i + Size * j) * 6. Triangles (00, 01,
                    // 10) and (01, 11, 10) share the diagonal between 01 and 10.
                    this.Vertex[(i + Size * j) * 6] = new VertexPositionTexture(pos_00, posXY_00);
                    this.Vertex[(i + Size * j) * 6 + 1] = new VertexPositionTexture(pos_01, posXY_01);
                    this.Vertex[(i + Size * j) * 6 + 2] = new VertexPositionTexture(pos_10, posXY_10);
                    this.Vertex[(i + Size * j) * 6 + 3] = new VertexPositionTexture(pos_01, posXY_01);
                    this.Vertex[(i + Size * j) * 6 + 4] = new VertexPositionTexture(pos_11, posXY_11);
                    this.Vertex[(i + Size * j) * 6 + 5] = new VertexPositionTexture(pos_10, posXY_10);
                }
            }

            this.BasicEffect.Texture = _Texture;
            this.BasicEffect.TextureEnabled = true;

            this.BasicEffect.World = Matrix.Identity;
            this.BasicEffect.View = _View;
            this.BasicEffect.Projection = _Proj;
            this.BasicEffect.LightingEnabled = false;
            this.BasicEffect.VertexColorEnabled = false;
            this.BasicEffect.Alpha = alpha;

            this.BasicEffect.CurrentTechnique.Passes[0].Apply();
            // Depth testing is off so the track surface cannot hide the shadow, and culling is off
            // so triangle winding does not matter. These device states stay set after the call, so
            // later draws must set their own.
            this.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            this.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            this.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            // Vertex.Length / 3 gives 18 triangles when Size is 3.
            this.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, this.Vertex, 0, this.Vertex.Length / 3);
        }
    }
}
