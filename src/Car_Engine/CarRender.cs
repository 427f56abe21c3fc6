/*
 * Draws a car body and its wheels from two XNA models in three ways. The first Draw lights with
 * fixed values and places each wheel from the per-element data of CarPhysics. The second lights
 * from the track and takes ready-made matrices from CarPhysics.Worlds. DrawEffect draws only the
 * body with a caller's effect. Both Draw methods rewrite the lights on every BasicEffect the
 * models own, so those settings stay on the models' effects between calls. The second Draw and
 * DrawEffect call UpdateMatrixs first, because they read Worlds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Car_Engine
{
    /// <summary>
    /// Holds only the two models and their base matrices and keeps no per-frame state, so one
    /// instance can draw any CarPhysics that uses these meshes.
    /// </summary>
    public class CarRender
    {
        public Model WheelModel;
        /// <summary>
        /// The base matrices are multiplied leftmost, so they act on the mesh in its own space
        /// before the car or wheel transform. XNA uses row vectors, so A * B applies A first and
        /// then B.
        /// </summary>
        public Model CarModel; public Matrix WheelBaseMatrix; public Matrix CarBaseMatrix;

       

        public CarRender(Model _WheelModel, Matrix _WheelBaseMatrix, Model _CarModel, Matrix _CarBaseMatrix)
        {
            WheelModel = _WheelModel;
            WheelBaseMatrix = _WheelBaseMatrix;


            CarModel = _CarModel;
            CarBaseMatrix = _CarBaseMatrix;
        }
        /// <summary>
        /// Each part's own BasicEffect is configured, so the settings land on the models' effects.
        /// The cast throws InvalidCastException for any part whose effect is of another type.
        /// </summary>
        public void Draw(CarPhysics _Car, Matrix _View, Matrix _Proj, BasicEffect _CarEffect)
        {
            BasicEffect effect = _CarEffect;
            foreach (ModelMesh mesh in CarModel.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    effect = (BasicEffect)part.Effect;

                    float grassLight = 0;
                    if (grassLight > 1) grassLight = 1;
                    float sunLight = 1;
                    if (sunLight > 1) sunLight = 1;
                    if (sunLight > 0)
                    {               
                        effect.DirectionalLight0.Enabled = true;
                        // Negating (1, -1, 1) makes the light travel along (-1, 1, -1).
                        effect.DirectionalLight0.Direction = -new Vector3(1, -1, 1);
                        // Specular and diffuse share one colour at half strength, scaled by
                        // sunLight, which is 1 at this point.
                        effect.DirectionalLight0.SpecularColor = (new Color(255, 200, 100).ToVector3() * 0.5f * sunLight);
                        effect.DirectionalLight0.DiffuseColor = (new Color(255, 200, 100).ToVector3() * 0.5f * sunLight);
                    }
                    else { effect.DirectionalLight0.Enabled = false; }
                    if (grassLight > 0)
                    {
                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.Direction = Vector3.UnitZ;
                        effect.DirectionalLight2.SpecularColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                        effect.DirectionalLight2.DiffuseColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                    }
                    else { effect.DirectionalLight2.Enabled = false; }

                    // With lighting on and texture off, parts render in material colour under this
                    // light plus a quarter-strength white ambient.
                    effect.TextureEnabled = false;
                    effect.LightingEnabled = true;
                    effect.AmbientLightColor = Vector3.One / 4;
                }
            // Wheel effects get the same settings as the body, since WheelModel.Draw below renders
            // with them.
            foreach (ModelMesh mesh in WheelModel.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    effect = (BasicEffect)part.Effect;


                    float grassLight = 0;
                    if (grassLight > 1) grassLight = 1;
                    float sunLight = 1;
                    if (sunLight > 1) sunLight = 1;
                    if (sunLight > 0)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = -new Vector3(1, -1, 1);
                        effect.DirectionalLight0.SpecularColor = (new Color(255, 200, 100).ToVector3() * 0.5f * sunLight);
                        effect.DirectionalLight0.DiffuseColor = (new Color(255, 200, 100).ToVector3() * 0.5f * sunLight);
                    }
                    else { effect.DirectionalLight0.Enabled = false; }
                    if (grassLight > 0)
                    {
                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.Direction = Vector3.UnitZ;
                        effect.DirectionalLight2.SpecularColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                        effect.DirectionalLight2.DiffuseColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                    }
                    else { effect.DirectionalLight2.Enabled = false; }

                    effect.TextureEnabled = false;
                    effect.LightingEnabled = true;
                    effect.AmbientLightColor = Vector3.One / 4;
                }
            {
                // Model.Draw multiplies each mesh's bone transform before this world matrix and
                // sets View and Projection on the effects.
                Matrix world = CarBaseMatrix * _Car.CarWorld;
                CarModel.Draw(world, _View, _Proj);

                {
                    // One wheel model is drawn per element, and the matrix is rebuilt from
                    // WheelBaseMatrix each pass. Steps apply left to right: mirror, scale, spin,
                    // offset, orientation, then position.
                    for (int i = 0; i < _Car.Elements.Count; i++)
                    {
                        Matrix wheel = WheelBaseMatrix;
                        Matrix rot;
                        // Elements flagged Steering take WheelRotation, and all others take
                        // CarRotation.
                        if (!_Car.Elements[i].Steering) rot = _Car.CarRotation; else rot = _Car.WheelRotation;


                        // Elements on the negative-Y side are mirrored across Y, so one wheel mesh
                        // serves both sides.
                        if (_Car.Elements[i].Position.Y < 0) wheel = wheel * Matrix.CreateScale(new Vector3(1, -1, 1));

                        // Frame elements get a fixed scale of 20/100 = 0.2 with no spin or offset.
                        // Other elements scale by R, turn about Y by Angle, then shift by
                        // -Direction * R. For example, R = 0.3 with Direction (0, 0, 1) moves the
                        // wheel 0.3 along -Z.
                        if (_Car.Elements[i].Frame) wheel *= Matrix.CreateScale(20f / 100);
                        else
                        {
                            wheel *= Matrix.CreateScale(_Car.Elements[i].R);
                            wheel *= Matrix.CreateRotationY(_Car.Elements[i].Angle);
                            wheel *= Matrix.CreateTranslation(-_Car.Elements[i].Direction * _Car.Elements[i].R);
                        }
                        wheel *= rot;
                        // Translation comes last, so every rotation before it turns the wheel
                        // about its own origin before it is placed at GetWheelPosition3D(i).
                        wheel *= Matrix.CreateTranslation(_Car.GetWheelPosition3D(i));
                        WheelModel.Draw(wheel, _View, _Proj);
                    }
                }
            }
        }

        /// <summary>
        /// Body meshes are drawn with mesh.Draw after World, View and Projection are set by hand.
        /// Wheels get the same sun light with no texture and are placed from Worlds[i + 1].
        /// </summary>
        public void Draw(CarPhysics _Car,Track _Track, Matrix _View, Matrix _Proj)
        {

            // Refreshes _Car.Worlds, which is read below with the body at index 0 and one matrix
            // per wheel after it.
            _Car.UpdateMatrixs();

            Matrix carMatrix = CarBaseMatrix * _Car.Worlds[0];

            BasicEffect effect;

            // Lighting inputs are sampled once at the car's XY position, so every body and wheel
            // part uses the same values.
            Vector2 pos = new Vector2(_Car.Position.X, _Car.Position.Y);
            float height = _Car.Position.Z;
            float trackHeight = _Track.GetHeigh(pos);
            float shadow = _Track.GetShadow(pos);


            foreach (ModelMesh mesh in CarModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    effect = (BasicEffect)part.Effect;

                    // grassLight grows as the car comes closer to the track, capped at 1. For
                    // example, trackHeight 10 and height 11.5 give 0.5.
                    float grassLight = (trackHeight - height + 2);
                    if (grassLight > 1) grassLight = 1;
                    float sunLight = (height - shadow + 1);
                    if (sunLight > 1) sunLight = 1;
                    sunLight = 1;
                    grassLight = -1;
                    if (sunLight > 0)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        // The light travels opposite to SunPosition. SpecularPower 50 narrows the
                        // highlights on body parts.
                        effect.DirectionalLight0.Direction = -_Track.Options.SunPosition;
                        effect.SpecularPower = 50;
                        // Specular strength is 0.3 * 5 = 1.5, so colour channels can go above 1,
                        // while diffuse uses 0.8.
                        effect.DirectionalLight0.SpecularColor = 
                            (new Color(255, 230, 150).ToVector3() * 0.3f * sunLight*5);
                        effect.DirectionalLight0.DiffuseColor = 
                            (new Color(255, 200, 100).ToVector3() * 0.8f * sunLight);
                    }
                    else { effect.DirectionalLight0.Enabled = false; }
                    if (grassLight > 0)
                    {
                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.Direction = Vector3.UnitZ;
                        effect.DirectionalLight2.SpecularColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                        effect.DirectionalLight2.DiffuseColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                    }
                    else { effect.DirectionalLight2.Enabled = false; }

                    effect.LightingEnabled = true;
                    effect.AmbientLightColor = Vector3.One / 4;
                    // Body parts keep whatever TextureEnabled value they already had. White
                    // SpecularColor lets the material reflect the full specular light.
                    effect.SpecularColor = Vector3.One;

                    effect.World = carMatrix;
                    effect.View = _View;
                    effect.Projection = _Proj;
                    // This is device state, so linear wrap sampling stays set for later draws.
                    effect.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                }


                // mesh.Draw uses the World set above as it is, with no bone transform, unlike
                // Model.Draw.
                mesh.Draw();
            }
            foreach (ModelMesh mesh in WheelModel.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    effect = (BasicEffect)part.Effect;

                    float grassLight = (trackHeight - height + 2);
                    if (grassLight > 1) grassLight = 1;
                    float sunLight = (height - shadow + 1);
                    if (sunLight > 1) sunLight = 1;
                    sunLight = 1;
                    grassLight = -1;
                    if (sunLight > 0)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = -_Track.Options.SunPosition;
                        // Wheels use half-strength colour, with specular multiplied by 5 to 2.5,
                        // and keep whatever SpecularPower they already had.
                        effect.DirectionalLight0.SpecularColor = (new Color(255, 200, 100).ToVector3() * 0.5f * sunLight*5);
                        effect.DirectionalLight0.DiffuseColor = (new Color(255, 200, 100).ToVector3() * 0.5f * sunLight);
                    }
                    else { effect.DirectionalLight0.Enabled = false; }
                    if (grassLight > 0)
                    {
                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.Direction = Vector3.UnitZ;
                        effect.DirectionalLight2.SpecularColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                        effect.DirectionalLight2.DiffuseColor = (Color.Green.ToVector3() * 0.1f * grassLight);
                    }
                    else { effect.DirectionalLight2.Enabled = false; }

                    effect.TextureEnabled = false;
                    effect.LightingEnabled = true;
                    effect.AmbientLightColor = Vector3.One / 4;
                }
            {
                {
                    // Worlds needs at least Wheels.Count + 1 entries, because index 0 holds the
                    // body.
                    for (int i = 0; i < _Car.Wheels.Count; i++)
                    {
                        Matrix wheelMatrix = WheelBaseMatrix * _Car.Worlds[i + 1];
                        WheelModel.Draw(wheelMatrix, _View, _Proj);
                    }
                }
            }
        }

        /// <summary>
        /// Draws only the body, with an effect that takes World, WVP and WorldIT parameters.
        /// </summary>
        public void DrawEffect(CarPhysics _Car, Matrix _View, Matrix _Proj, Effect _Effect)
        {

            _Car.UpdateMatrixs();

            // carMatrix is world times view, so WVP is complete and WorldIT is the inverse
            // transpose of world-view rather than of world alone.
            Matrix carMatrix = CarBaseMatrix * _Car.Worlds[0]  * _View;

            _Effect.Parameters["World"].SetValue( CarBaseMatrix * _Car.Worlds[0] );
            _Effect.Parameters["WVP"].SetValue(carMatrix * _Proj);
            _Effect.Parameters["WorldIT"].SetValue(Matrix.Transpose(Matrix.Invert( carMatrix)));
            foreach (ModelMesh mesh in CarModel.Meshes)
            {

                // Each part's effect is saved in a FIFO queue and restored in the same iteration
                // order. This leaves the model as it was, so the Draw methods still find their
                // BasicEffects.
                Queue<Effect> oldEffects = new Queue<Effect>();
                foreach (var part in mesh.MeshParts)
                {
                    oldEffects.Enqueue(part.Effect);
                    part.Effect = _Effect;
                }
                mesh.Draw();
                foreach (var part in mesh.MeshParts)
                {
                    part.Effect = oldEffects.Dequeue();
                }
            }
        }
    }
}
