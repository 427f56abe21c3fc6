/*
 * Drives one car of a racing engine and stores it as bytes. Car pairs a CarPhysics with a
 * CarRender. Each frame it either runs live physics and updates its race State, or replays states
 * recorded in that State. Near the camera a replay feeds recorded inputs to the physics; farther
 * away it interpolates recorded poses. Save, Load and the data constructor share one byte layout
 * of length-prefixed blocks: render data, physics data, then one block per wheel. CarControls
 * turns touch, mouse and accelerometer input into gas, brake and steering for a car, passing them
 * through CarControlsCasual's assist, and CarPhysicsData carries the scalar physics parameters to
 * and from bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Car_Engine
{
    /// <summary>
    /// Owns the physics and render objects of one car; Load replaces both with new objects, so a
    /// reference to the old Physics or Render stops following this car.
    /// </summary>
    public class Car
    {
        /// <summary>
        /// Race progress and the recorded replay states; UpdateReplay walks State.ReplayState
        /// through ReplayStateCount entries.
        /// </summary>
        public CarRaceState State = new CarRaceState();

        /// <summary>
        /// Frame counter inside the current recorded state, running from 1 to that state's N before
        /// State.ReplayState advances and this resets to 1.
        /// </summary>
        private int ReplayState = 1;
        /// <summary>
        /// Replay mode in use: -1 until the first replay frame, then 0 (recorded inputs drive the
        /// physics) or 1 (pose interpolated); a requested switch only takes effect when a recorded
        /// state ends.
        /// </summary>
        private int CurrentReplayMetod = -1;

        public int CarID = -1;

        public CarPhysics Physics;
        public CarRender Render;

        public bool OnScreen;

        /// <summary>
        /// When set, Update replays recorded states instead of calling UpdatePhysics.
        /// </summary>
        public bool FromReplay = false;
        /// <summary>
        /// With this set, finishing the last recorded state raises ReplayEnd; nothing here clears
        /// it again.
        /// </summary>
        public bool RemoveAfterReplayEnd = false;
        public bool ReplayEnd = false;

        /// <summary>
        /// Builds an empty car with no wheels and identity transforms for the body and wheel
        /// models.
        /// </summary>
        public Car(Model _CarModel, Model _WheelModel)
        {
            Physics = new CarPhysics(new List<Wheel>());
            Render = new CarRender(_WheelModel, Matrix.Identity, _CarModel, Matrix.Identity);
        }

        /// <summary>
        /// Builds a car from the block layout written by Save: block 0 is render data, block 1
        /// physics data, so fewer than two blocks makes the indexing throw.
        /// </summary>
        public Car(Model _CarModel, Model _WheelModel, byte[] _Data, int _CarID)
        {
            CarID = _CarID;
            List<byte[]> Data = ListArrayFromArray(_Data);

            Physics = new CarPhysics(new List<Wheel>());
            Render = new CarRender(_WheelModel, Matrix.Identity, _CarModel, Matrix.Identity);

            CarPhysicsData cpd = CarPhysicsData.Load(Data[1]);
            cpd.ApplyToCar(Physics);

            CarRenderData rd = CarRenderData.Load(Data[0]);
            rd.ApplyToCarRender(Render);

            // Every block after the first two is one wheel, in saved order; car parameters are
            // recomputed after each wheel is added, the last call seeing the full set.
            for (int i = 2; i < Data.Count; i++)
            {
                WheelData wd = WheelData.Load(Data[i]);
                Wheel wheel = new Wheel();
                wd.ApplyToWheel(wheel);

                Physics.Elements.Add(wheel);
                Physics.UpdateCarParams();
            }
        }

        /// <summary>
        /// Replayed cars more than 30 units from the camera take the cheaper interpolation path,
        /// closer ones rerun physics from recorded inputs; the mode actually used only changes at
        /// the end of a recorded state.
        /// </summary>
        public void Update(Track _Track, float _Dt, Vector3 _CamPos)
        {
            if (FromReplay)
            {
                float dist = Vector3.Distance(_CamPos, Physics.Position);
                if (dist > 30)
                    UpdateReplayLite(_Track, _Dt);
                else
                    UpdateReplayFull(_Track, _Dt);
            }
            else
                UpdatePhysics(_Track, _Dt);
        }

        public void UpdatePhysics(Track _Track, float _Dt)
        {
            // State.Update receives both positions, so the pre-step position has to be read before
            // Physics.Update moves the car.
            Vector3 oldpos = Physics.Position;
            Physics.Update(_Track, _Dt);

            State.Update(this, oldpos, Physics.Position, _Track, _Dt);
        }

        public void UpdateReplayLite(Track _Track, float _Dt)
        {
            UpdateReplay(_Track, _Dt, 1);
        }

        public void UpdateReplayFull(Track _Track, float _Dt)
        {
            UpdateReplay(_Track, _Dt, 0);
        }

        /// <summary>
        /// Advances the replay by one frame; _Metod 0 reruns physics from recorded inputs, 1
        /// interpolates recorded poses.
        /// </summary>
        private void UpdateReplay(Track _Track, float _Dt, int _Metod)
        {
            // An index outside the recorded range restarts the replay at the track start; with no
            // recorded states this reset happens on every call and the method returns right after
            // it.
            if ((State.ReplayState >= State.ReplayStateCount) || (State.ReplayState < 0))
            {
                State.ReplayState = 0;
                _Track.SetCarToStart(Physics, State.TrackForward);
            }
            if (State.ReplayStateCount == 0)
                return;

            // The first replay frame adopts the requested mode at once; later requests wait for a
            // recorded state to end.
            if (CurrentReplayMetod < 0)
                CurrentReplayMetod = _Metod;

            CarUpdateState cur_s = State.GetCurrentReplayState();
            // Mode 0 copies the recorded controls into the physics and lets the simulation move
            // the car.
            if (CurrentReplayMetod == 0)
            {
                cur_s = State.GetCurrentReplayState();

                Physics.gas = cur_s.Gas;
                Physics.wa = cur_s.WheelsAngle;
                Physics.brake = cur_s.Brake;
                Physics.TractionControl = cur_s.TractionControl;
                Physics.TractionControl_Disable = false;
                Physics.ABS = cur_s.ABS;

                Physics.Update(_Track, _Dt);
            }
            // Mode 1 needs a previous state, so during the first recorded state (index 0) the car
            // only moves at the snap on its last frame.
            if ((State.ReplayState > 0) && (CurrentReplayMetod == 1))
            {
                cur_s = State.GetCurrentReplayState();
                CarUpdateState prev_s = State.GetPreviousReplayState();

                Physics.gas = cur_s.Gas;
                Physics.wa = cur_s.WheelsAngle;
                Physics.brake = cur_s.Brake;
                Physics.TractionControl = cur_s.TractionControl;
                Physics.TractionControl_Disable = false;
                Physics.ABS = cur_s.ABS;

                // Weight of the previous state, falling from 1 on the first frame of a state. With
                // N = 4, frames 1 to 4 give 1, 0.75, 0.5 and 0.25, and the end-of-state snap below
                // then sets the exact recorded pose.
                float factor = 1 - (ReplayState - 1) / ((float)cur_s.N);

                // Lerp takes cur_s first, so factor 1 gives the previous state and factor 0 gives the
                // current one; the quaternion is renormalised because a straight lerp shortens it.
                Physics.CarRotation = Matrix.CreateFromQuaternion(Quaternion.Normalize(Quaternion.Lerp(cur_s.Rotation, prev_s.Rotation, factor)));
                Physics.Position = Vector3.Lerp(cur_s.Position, prev_s.Position, factor);
                Physics.Velocity = Vector3.Lerp(cur_s.Velocity, prev_s.Velocity, factor);
                Physics.AngleVelocity = Vector3.Lerp(cur_s.AngleVelocity, prev_s.AngleVelocity, factor);

                // Physics.Update is not called in this mode; AfterPhysicsUpdate runs on the pose
                // written above instead.
                Physics.AfterPhysicsUpdate();
            }

            // On a state's last frame both modes snap to the recorded pose, so any drift built up
            // by mode 0 is dropped before the next state, and a pending mode change is applied
            // here.
            if (cur_s.N == ReplayState)
            {
                CurrentReplayMetod = _Metod;
                Quaternion q = cur_s.Rotation;
                q.Normalize();

                Physics.CarRotation = Matrix.CreateFromQuaternion(q);
                Physics.Position = cur_s.Position;
                Physics.Velocity = cur_s.Velocity;
                Physics.AngleVelocity = cur_s.AngleVelocity;
            }

            // Once the frame counter passes N the next recorded state begins; after the last one,
            // the next call finds the index out of range and wraps back to 0 and the start
            // position.
            ReplayState++;
            if (cur_s.N < ReplayState)
            {
                State.ReplayState++;

                if ((State.ReplayState >= State.ReplayStateCount) && RemoveAfterReplayEnd)
                {
                    ReplayEnd = true;
                }

                ReplayState = 1;
            }
            
        }

        /// <summary>
        /// Reloads a car in place from Save's layout, keeping the current body and wheel models but
        /// replacing Physics and Render with new objects.
        /// </summary>
        public void Load(byte[] _Data)
        {
            List<byte[]> Data = ListArrayFromArray(_Data);

            Physics = new CarPhysics(new List<Wheel>());
            Render = new CarRender(Render.WheelModel, Matrix.Identity, Render.CarModel, Matrix.Identity);

            CarPhysicsData cpd = CarPhysicsData.Load(Data[1]);
            cpd.ApplyToCar(Physics);

            CarRenderData rd = CarRenderData.Load(Data[0]);
            rd.ApplyToCarRender(Render);

            for (int i = 2; i < Data.Count; i++)
            {
                WheelData wd = WheelData.Load(Data[i]);
                Wheel wheel = new Wheel();
                wd.ApplyToWheel(wheel);

                Physics.Elements.Add(wheel);
            }
            // Car parameters are recomputed once, after all wheels are in place.
            Physics.UpdateCarParams();
        }

        public void Draw(Track _Track, Matrix _View, Matrix _Proj)
        {
            Render.Draw(Physics, _Track, _View, _Proj);
        }

        public void Draw(Matrix _View, Matrix _Proj, BasicEffect _CarEffect)
        {
            Render.Draw(Physics, _View, _Proj, _CarEffect);
        }
        /// <summary>
        /// Writes render data, physics data and one block per wheel, in the order the data
        /// constructor and Load read them back.
        /// </summary>
        public byte[] Save()
        {
            List<byte[]> Data = new List<byte[]>();

            Data.Add((new CarRenderData(Render)).Save());
            Data.Add((new CarPhysicsData(Physics)).Save());

            for (int i = 0; i < Physics.Elements.Count; i++)
            {
                Data.Add((new WheelData(Physics.Elements[i])).Save());
            }

            return Car.ArrayFromListArray(Data);
        }

        /// <summary>
        /// Adds a mirror for each wheel off the Y = 0 plane, negating its position and direction Y.
        /// The count is taken first so the added mirrors are not mirrored again; wheels exactly on
        /// Y = 0 get no twin, and a second call adds another set.
        /// </summary>
        public void CloneWheelsSide()
        {
            int count = Physics.Elements.Count;
            for (int i = 0; i < count; i++)
            {
                if (Physics.Elements[i].Position.Y != 0)
                {
                    WheelData wd = new WheelData(Physics.Elements[i]);
                    wd.Position.Y = -wd.Position.Y;
                    wd.Direction.Y = -wd.Direction.Y;
                    Wheel w = new Wheel();
                    wd.ApplyToWheel(w);
                    Physics.Elements.Add(w);
                }
            }
        }

        public void UpdateCameraCollision(BoundingFrustum _CameraFrustum)
        {
            // The car's bounds are taken as a cube of side 6 centred on its position.
            BoundingBox bb = new BoundingBox(Physics.Position - new Vector3(3), Physics.Position + new Vector3(3));

            OnScreen = _CameraFrustum.Intersects(bb);
        }

        /// <summary>
        /// Joins blocks as a 4-byte length from BitConverter followed by the bytes: blocks of 3 and
        /// 5 bytes give 4+3+4+5 = 16 bytes. Returns null only for an empty list, since each block
        /// adds at least 4.
        /// </summary>
        static byte[] ArrayFromListArray(List<byte[]> _List)
        {
            int count = 0;
            for (int i = 0; i < _List.Count; i++)
            {
                count += 4;
                count += _List[i].Length;
            }

            if (count == 0)
                return null;

            byte[] res = new byte[count];

            int cur = 0;
            for (int i = 0; i < _List.Count; i++)
            {
                IntToByteArray(res, _List[i].Length, cur); cur += 4;
                Buffer.BlockCopy(_List[i], 0, res, cur, _List[i].Length);
                cur += _List[i].Length;
            }

            return res;
        }

        /// <summary>
        /// Splits Save's format back into blocks, reading lengths in the machine's byte order as
        /// IntToByteArray wrote them. Fewer than 4 bytes left for a length makes
        /// BitConverter.ToInt32 throw, and a length running past the end throws in
        /// GetArrayFromArray.
        /// </summary>
        static List<byte[]> ListArrayFromArray(byte[] _Data)
        {
            List<byte[]> res = new List<byte[]>();

            int cur = 0;
            while (cur < _Data.Length)
            {
                int count = BitConverter.ToInt32(_Data, cur); cur += 4;

                res.Add(GetArrayFromArray(_Data, cur, count));

                cur += count;
            }

            return res;
        }

        static byte[] GetArrayFromArray(byte[] _B, int _Start, int _Count)
        {
            byte[] res = new byte[_Count];
            for (int i = 0; i < _Count; i++)
                res[i] = _B[_Start + i];

            return res;
        }

        /// <summary>
        /// Writes the four BitConverter bytes of _I into _B at _Start; the caller must leave room
        /// for them.
        /// </summary>
        static void IntToByteArray(byte[] _B, int _I, int _Start)
        {
            byte[] buffer = BitConverter.GetBytes(_I);
            for (int i = 0; i < 4; i++)
            {
                _B[_Start + i] = buffer[i];
            }
        }
    }

    /// <summary>
    /// Reads touches, the mouse and the accelerometer once per Update, writes the resulting gas,
    /// brake and steering into the given car, and draws the touch areas in the layout picked by
    /// ControlMetod.
    /// </summary>
    public class CarControls
    {
        /// <summary>
        /// Kept in Engine.Options, so every CarControls sharing that engine sees a change, and the
        /// next Update lays the areas out again.
        /// </summary>
        public int ControlMetod
        {
            get
            {
                return Engine.Options.ContolMetod;
            }
            set
            {
                Engine.Options.ContolMetod = value;
            }
        }
        /// <summary>
        /// Touch areas in screen pixels, recomputed on every Update by UpdateRectanges.
        /// </summary>
        public Rectangle GasAnalogRec;
        public Rectangle BrakeAnalogRec;
        public Rectangle WheelsAnalogRec;

        #region Controls Modify

        public bool GasAnalogEnable = true;
        public bool BrakeAnalogEnable = true;
        public bool WheelsAnalogEnable = true;

        /// <summary>
        /// With this set, steering follows horizontal finger movement since the previous touch
        /// sample instead of the finger's absolute position.
        /// </summary>
        public bool WheelDeltaMove = false;
        public bool SaveOldWheelState = true;

        /// <summary>
        /// Amount LastWheelAngle moves back toward 0 per Update without steering input.
        /// </summary>
        public float WheelBackSpeed = 0.03f;

        #endregion

        public GraphicsDevice GraphicsDevice;
        public SpriteBatch SpriteBatch;
        public Texture2D Pixel;
        public Texture2D SteeringWheelTexture;
        public EngineMain Engine;

        public Car Car;

        /// <summary>
        /// Car's wheel angle after the last Update, decayed toward 0 by WheelBackSpeed when no
        /// steering input came in.
        /// </summary>
        public float LastWheelAngle;

        #region Accelerometer

        private Microsoft.Devices.Sensors.Accelerometer accelSensor;
        /// <summary>
        /// Cleared if starting the sensor throws, so Update never reads tilt then.
        /// </summary>
        private bool accStarted = true;

        #endregion

        public CarControls(GraphicsDevice _GraphicsDevice, SpriteBatch _SpriteBatch, Texture2D _Pixel, Texture2D _SteeringWheelTexture, EngineMain _Engine)
        {
            GraphicsDevice = _GraphicsDevice;
            SpriteBatch = _SpriteBatch;
            Pixel = _Pixel;
            SteeringWheelTexture = _SteeringWheelTexture;
            Engine = _Engine;

            int w, h;
            w = GraphicsDevice.Viewport.Width;
            h = GraphicsDevice.Viewport.Height;

            // Only layouts 0 to 2 are set here and other values leave the areas empty; Update
            // recomputes them on every call, so these values last only until the first Update.
            switch (ControlMetod)
            {
                case 0:
                    GasAnalogRec = new Rectangle(0, (int)(0.2f * h), (int)(0.2f * w), (int)(0.5f * h));
                    BrakeAnalogRec = new Rectangle(0, (int)(0.7f * h), (int)(0.2f * w), (int)(0.3f * h));
                    WheelsAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    break;
                case 1:
                    GasAnalogRec = new Rectangle((int)(w - 0.2f * w), (int)(0.2f * h), (int)(0.2f * w), (int)(0.5f * h));
                    BrakeAnalogRec = new Rectangle((int)(w - 0.2f * w), (int)(0.7f * h), (int)(0.2f * w), (int)(0.3f * h));
                    WheelsAnalogRec = new Rectangle(0, (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    break;
                case 2:
                    GasAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.5f * h), (int)(0.4f * w), (int)(0.25f * h));
                    BrakeAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    WheelsAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    break;
            }

            accelSensor = new Microsoft.Devices.Sensors.Accelerometer();
            // Any exception from Start is swallowed and only turns tilt steering off.
            try
            {
                accelSensor.Start();
            }
            catch
            {
                accStarted = false;
            }
        }

        /// <summary>
        /// Lays out the areas for ControlMetod 0 to 7; other values change nothing. Layouts 0 to 3
        /// enable touch steering, 4 to 7 disable it and leave WheelsAnalogRec as it was. In 2 and 3
        /// gas and brake are stacked over the steering area, so one touch there steers and sets a
        /// pedal. At 800 by 480, layout 0 puts gas at (0, 182, 160, 144).
        /// </summary>
        public void UpdateRectanges()
        {
            int w, h;
            w = GraphicsDevice.Viewport.Width;
            h = GraphicsDevice.Viewport.Height;

            switch (ControlMetod)
            {
                case 0:
                    GasAnalogRec = new Rectangle(0, (int)(0.38f * h), (int)(0.2f * w), (int)(0.3f * h));
                    BrakeAnalogRec = new Rectangle(0, (int)(0.7f * h), (int)(0.2f * w), (int)(0.3f * h));
                    WheelsAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    WheelsAnalogEnable = true;
                    break;
                case 1:
                    GasAnalogRec = new Rectangle((int)(w - 0.2f * w), (int)(0.38f * h), (int)(0.2f * w), (int)(0.3f * h));
                    BrakeAnalogRec = new Rectangle((int)(w - 0.2f * w), (int)(0.7f * h), (int)(0.2f * w), (int)(0.3f * h));
                    WheelsAnalogRec = new Rectangle(0, (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    WheelsAnalogEnable = true;
                    break;
                case 2:
                    GasAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.5f * h), (int)(0.4f * w), (int)(0.25f * h));
                    BrakeAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    WheelsAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    WheelsAnalogEnable = true;
                    break;
                case 3:
                    GasAnalogRec = new Rectangle(0, (int)(0.5f * h), (int)(0.4f * w), (int)(0.25f * h));
                    BrakeAnalogRec = new Rectangle(0, (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    WheelsAnalogRec = new Rectangle(0, (int)(0.5f * h), (int)(0.4f * w), (int)(0.5f * h));
                    WheelsAnalogEnable = true;
                    break;
                case 4:
                    GasAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    BrakeAnalogRec = new Rectangle((int)(0 * w), (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    WheelsAnalogEnable = false;
                    break;
                case 5:
                    GasAnalogRec = new Rectangle((int)(0 * w), (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    BrakeAnalogRec = new Rectangle((int)(0.6f * w), (int)(0.75f * h), (int)(0.4f * w), (int)(0.25f * h));
                    WheelsAnalogEnable = false;
                    break;
                case 6:
                    GasAnalogRec = new Rectangle((int)(w - 0.2f * w), (int)(0.38f * h), (int)(0.2f * w), (int)(0.3f * h));
                    BrakeAnalogRec = new Rectangle((int)(w - 0.2f * w), (int)(0.7f * h), (int)(0.2f * w), (int)(0.3f * h));
                    WheelsAnalogEnable = false;
                    break;
                case 7:
                    GasAnalogRec = new Rectangle(0, (int)(0.38f * h), (int)(0.2f * w), (int)(0.3f * h));
                    BrakeAnalogRec = new Rectangle(0, (int)(0.7f * h), (int)(0.2f * w), (int)(0.3f * h));
                    WheelsAnalogEnable = false;
                    break;
            }
        }

        /// <summary>
        /// Each call lays out the areas, reads inputs, shapes them, runs the steering assist and
        /// writes to _Car; with a null _Car only this object's own fields change.
        /// </summary>
        public void Update(Car _Car, TouchCollection _TouchCollection)
        {
            UpdateRectanges();

            float Gas = 0;
            bool GasAnalog = false;
            float Brake = 0;
            bool BrakeAnalog = false;
            float Wheels = 0;
            bool WheelsAnalog = false;

            // Tilt steering is the angle of the acceleration in the device's X-Y plane; flipping
            // both components when X is not positive keeps the result between -π/2 and π/2
            // whichever way the device is turned along X.
            if ((accStarted) && (Engine.Options.Accelerometer))
            {
                if (accelSensor.CurrentValue.Acceleration.X > 0)
                    Wheels = -(float)Math.Atan2(accelSensor.CurrentValue.Acceleration.Y, accelSensor.CurrentValue.Acceleration.X);
                else
                    Wheels = -(float)Math.Atan2(-accelSensor.CurrentValue.Acceleration.Y, -accelSensor.CurrentValue.Acceleration.X);

                WheelsAnalog = true;
            }

            #region Get Touch Data and Convet To Factor Value

            // Each touch inside an enabled area sets that control: for gas and brake the last such
            // touch wins, while steering from several touches adds up, on top of any tilt value.
            foreach (TouchLocation tl in _TouchCollection)
            {
                int x = (int)tl.Position.X;
                int y = (int)tl.Position.Y;

                if (GasAnalogRec.Contains(x, y) && GasAnalogEnable)
                {
                    // Gas is 1 at the top edge of the area and falls toward 0 at the bottom: with
                    // Y = 182 and Height = 144, a touch at y = 254 gives 1 - 72/144 = 0.5.
                    Gas = 1f + (GasAnalogRec.Y - y) * 1.0f / GasAnalogRec.Height;
                    GasAnalog = true;
                }
                if (BrakeAnalogRec.Contains(x, y) && BrakeAnalogEnable)
                {
                    // Brake runs the other way, 0 at the top edge and near 1 at the bottom.
                    Brake = -(BrakeAnalogRec.Y - y) * 1.0f / BrakeAnalogRec.Height;
                    BrakeAnalog = true;
                }
                if (WheelsAnalogRec.Contains(x, y) && WheelsAnalogEnable)
                {
                    // Absolute steering maps the area's left edge to 1, its centre to 0 and its
                    // right edge to -1; delta steering only counts touches that moved and have a
                    // previous location.
                    if (WheelDeltaMove)
                    {
                        TouchLocation ptl = new TouchLocation();
                        if (tl.State == TouchLocationState.Moved)
                        {
                            if (tl.TryGetPreviousLocation(out ptl))
                            {
                                // Moving the finger left by the full area width adds 1, moving
                                // right subtracts.
                                Wheels += (ptl.Position.X - tl.Position.X) / (WheelsAnalogRec.Width);
                            }
                        }
                    }
                    else
                        Wheels += (WheelsAnalogRec.X - x) * 2f / WheelsAnalogRec.Width + 1f;

                    WheelsAnalog = true;
                }
            }
            // A pressed left mouse button acts like one more touch, but its steering value
            // replaces tilt and touch steering instead of adding to them.
            MouseState ms = Mouse.GetState();
            if (ms.LeftButton == ButtonState.Pressed)
            {
                int x = ms.X;
                int y = ms.Y;

                if (GasAnalogRec.Contains(x, y) && GasAnalogEnable)
                {
                    Gas = 1f + (GasAnalogRec.Y - y) * 1.0f / GasAnalogRec.Height;
                    GasAnalog = true;
                }
                if (BrakeAnalogRec.Contains(x, y) && BrakeAnalogEnable)
                {
                    Brake = -(BrakeAnalogRec.Y - y) * 1.0f / BrakeAnalogRec.Height;
                    BrakeAnalog = true;
                }
                if (WheelsAnalogRec.Contains(x, y) && WheelsAnalogEnable)
                {
                    Wheels = (WheelsAnalogRec.X - x) * 2f / WheelsAnalogRec.Width + 1f;
                    WheelsAnalog = true;
                }
            }
            
            #endregion

            // With the 1.2 gain a gas touch 5/6 of the way up the area already gives 1.0, and the
            // top edge gives 1.2.
            Gas *= 1.2f;
            Brake *= 1.2f;
            Wheels *= 1.2f;

            // Gas and brake merge into one signed value, positive to accelerate and negative to
            // brake.
            Gas -= Brake;
            // Steering goes through a sign-keeping power curve: with WheelMultipler 1 and
            // WheelOrder 2, 0.5 becomes 0.25 and -0.5 becomes -0.25.
            Wheels = (float)(Math.Sign(Wheels) * Math.Pow(Math.Abs(Wheels * Engine.Options.WheelMultipler), Engine.Options.WheelOrder));

            // When a car is given, the assist may rewrite both values, snapping gas to -1, 0 or 1
            // and possibly scaling it up.
            CarControlsCasual.CalcWheelAngle(_Car, ref Wheels, ref Gas);

            if (_Car != null)
            {
                // Without a touch on either pedal area the car keeps its previous gas and brake;
                // steering is written on every call.
                if ((GasAnalog) || (BrakeAnalog))
                {
                    // Positive gas releases the brake, also when the steering assist raised gas
                    // past 1.
                    if (Gas > 0)
                    {
                        _Car.Physics.Gas = Gas;
                        _Car.Physics.Brake = 0;
                    }
                    else
                    {
                        _Car.Physics.Gas = 0;
                        _Car.Physics.Brake = -Gas;
                    }
                }
                _Car.Physics.WheelsAngle = Wheels;
            }

            Car = _Car;

            // Refreshed from the car on each call, so the decay below only builds up across calls
            // while no car is passed; from 0.1 with the default 0.03 the steps are 0.07, 0.04,
            // 0.01, then 0.
            if (_Car != null)
                LastWheelAngle = _Car.Physics.WheelsAngle;
            if (!WheelsAnalog)
            {
                if (Math.Abs(LastWheelAngle) > WheelBackSpeed)
                {
                    float delt = Math.Sign(LastWheelAngle) * WheelBackSpeed;
                    LastWheelAngle -= delt;
                }
                else
                    LastWheelAngle = 0;
            }
        }

        /// <summary>
        /// Draws each enabled area as a faint black rectangle by stretching a 1 by 1 source of
        /// Pixel, plus a steering wheel turned by the negated car wheel angle; nothing is drawn
        /// while the option is off.
        /// </summary>
        public void Draw()
        {
            if (!Engine.Options.DrawCarControls)
                return;
            
            Color gray = new Color(0, 0, 0, 20);
            Rectangle rec = new Rectangle(0, 0, 1, 1);

            SpriteBatch.Begin();

            if (GasAnalogEnable)
            {
                SpriteBatch.Draw(Pixel, GasAnalogRec, rec, gray);
            }
            if (BrakeAnalogEnable)
            {
                SpriteBatch.Draw(Pixel, BrakeAnalogRec, rec, gray);
            }
            if (WheelsAnalogEnable)
            {
                SpriteBatch.Draw(Pixel, WheelsAnalogRec, rec, gray);
                float angle = 0;
                if (Car != null)
                    angle = -Car.Physics.WheelsAngle;
                // The origin is the texture's centre, so the wheel is centred on the bottom edge
                // of the steering area.
                SpriteBatch.Draw(SteeringWheelTexture, new Vector2(WheelsAnalogRec.Center.X, WheelsAnalogRec.Bottom), new Rectangle(0, 0, SteeringWheelTexture.Width, SteeringWheelTexture.Height), Color.White, angle, new Vector2(SteeringWheelTexture.Width, SteeringWheelTexture.Height) * 0.5f, new Vector2(1, 1), SpriteEffects.None, 0);
            }

            SpriteBatch.End();
        }
    }
    /// <summary>
    /// Steering assist that turns the player's steering into an angle measured against the car's
    /// direction of travel and sharpens gas to a fixed step.
    /// </summary>
    public class CarControlsCasual
    {
        public static void CalcWheelAngle(Car _Car, ref float _Wheel, ref float _Gas)
        {
            if (_Car == null)
                return;

            // A dead zone below 0.3 followed by Math.Sign leaves gas at exactly -1, 0 or 1.
            if (Math.Abs(_Gas) < 0.3f)
                _Gas = 0;
            _Gas = Math.Sign(_Gas);

            float NewWheel = _Wheel;
            // Traction control is on only for drive mode 2, and may be switched off again below.
            _Car.Physics.TractionControl = _Car.Physics.Drive == 2;
            // Adding a little of the facing direction keeps the travel angle defined at
            // standstill, where it then equals the car's heading.
            Vector3 velocity = _Car.Physics.Velocity + _Car.Physics.CarDirection * 0.1f;

            float angle = (float)Math.Atan2(velocity.Y, velocity.X);

            // The input becomes an offset from the direction of travel, giving a target heading in
            // the X-Y plane.
            NewWheel += angle;

            Vector2 dir = new Vector2((float)Math.Cos(NewWheel), (float)Math.Sin(NewWheel));
            Vector2 carDir = new Vector2(_Car.Physics.CarDirection.X, _Car.Physics.CarDirection.Y);
            dir.Normalize();
            carDir.Normalize();
            // Signed angle between the target heading and the car's facing: Acos of the dot
            // product gives its size, the 2D cross product its side; driving straight ahead with
            // input 0.2 gives a size of about 0.2.
            NewWheel = Math.Abs((float)Math.Acos(Vector2.Dot(dir, carDir))) * Math.Sign(-dir.X * carDir.Y + dir.Y * carDir.X);

            _Car.Physics.TractionControl_Disable = false;
            // Acos yields NaN when rounding pushes the dot product past ±1; such frames steer
            // straight.
            if (float.IsNaN(NewWheel))
                NewWheel = 0;

            // When the car already turns the same way as the wanted angle, or both are 0, traction
            // control is disabled and gas is boosted: gas 1 with an angle of 0.2 becomes 1.6.
            if (Math.Sign(NewWheel) == Math.Sign(_Car.Physics.AngleVelocity.Z))
            {
                _Car.Physics.TractionControl_Disable = true;
                _Gas = _Gas * (1 + Math.Abs(NewWheel) * 3);
            }

            // Accelerating with a drive mode other than 2 keeps the player's own steering;
            // braking, coasting or drive mode 2 use the assisted angle. Gas has already been
            // changed through ref in every case.
            if (_Gas > 0 && _Car.Physics.Drive != 2)
                return;

            _Wheel = NewWheel;
        }
    }
    /// <summary>
    /// Copies M, I, H, G, the two air values and EnginePower between a CarPhysics and the bytes
    /// produced by StructManager.
    /// </summary>
    public struct CarPhysicsData
    {
        public float M;
        public Vector3 I;
        public float H;

        public float G;

        public float AirResistance;
        public float AirDownForce;

        public float EnginePower;

        public CarPhysicsData (CarPhysics _Car)
        {
            M = _Car.M;
            I = _Car.I;
            H = _Car.H;

            G = _Car.G;

            AirResistance = _Car.AirResistance;
            AirDownForce = _Car.AirDownForce;

            EnginePower = _Car.EnginePower;
        }

        /// <summary>
        /// Writes the saved values back onto an existing CarPhysics; its wheels and other state are
        /// left as they are.
        /// </summary>
        public void ApplyToCar(CarPhysics _Car)
        {
            _Car.M = M;
            _Car.I = I;
            _Car.H = H;

            _Car.G = G;

            _Car.AirResistance = AirResistance;
            _Car.AirDownForce = AirDownForce;

            _Car.EnginePower = EnginePower;
            _Car.AirResistance = 1;
        }

        public byte[] Save()
        {
            return StructManager.StructToArray(this);
        }

        /// <summary>
        /// Inverse of Save; Car reads this as the second block of its layout.
        /// </summary>
        public static CarPhysicsData Load(byte[] _Data)
        {
            return (CarPhysicsData)StructManager.ArrayToStruct(_Data, typeof(CarPhysicsData));
        }
    }
}
