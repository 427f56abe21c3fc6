/*
 * Runs a car-racing scene on one graphics device. It loads its textures, shader effects, track and
 * cars, then advances car physics, replays, particles and the camera in fixed 2 ms steps until
 * game time catches up with the wall clock. It draws the sky, track, cars, effects, minimap and
 * dashboard once per frame. The RaceCars list is the shared state: Update, Draw and a background
 * replay loader all change or read it while holding a lock on it. LoadTrack must run before a car
 * is watched, because the chase camera samples terrain height from Track without a null check.
 * Update builds the view frustum from the View and Proj that the previous Draw stored, so culling
 * runs one frame behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


using AndroidFileIO;

namespace Car_Engine
{
    public class EngineMain
    {   
        //Классы
        public Car LookAtCar;
        /// <summary>
        /// Current track. It is replaced only by LoadTrack, which disposes the previous one first.
        /// </summary>
        public Track Track;        
        public TrackContent TrackContent; //Сохранность текстур трасс
        public RaceManager RaceManager;
        public Tracks Tracks;
        public Cars Cars;
        public CarSound CarSound;

        //Рендер
        private SpriteRender SpriteRender;

        private Sky Sky;

        //Тени
        private CarShadow CarShadow;
        private Texture2D CarShadowTexture;

        //Текстуры
        private Texture2D Wheel;
        private Texture2D Pointer;
        private Texture2D CarControls;
        private Texture2D CarInfo;
        private Texture2D Checkpoint;
        private Texture2D BrakeLight;
        private Texture2D PapeShote;
        private Texture2D StartTimer;
               
        /// <summary>
        /// Cars that are simulated and drawn. Update, Draw, RemoveCar and the replay loader lock
        /// this list, so a background task can add a car while a frame is in progress without the
        /// loops seeing a half-changed list.
        /// </summary>
        public List<Car> RaceCars = new List<Car>();
        private Texture2D WaterParticalsSprite;
        private Texture2D DustParticalsSprite;
        private Texture2D DirtParticalsSprite;

        //XNA
        private SpriteBatch SpriteBatch;
        private SpriteFont SpriteFont; //Для статистики говорит сколько в скорости в киллометрах_в_час и время гонки

        /// <summary>
        /// Set to false when the map effect cannot be created or applied. Track.Draw receives this
        /// flag on every frame.
        /// </summary>
        public bool TrackTxeturingWorks = true; //Сладаывается в случае ошибки при загрузке шейдера трассы
        /// <summary>
        /// Index into Tracks.TracksName of the loaded track, or -1 before any load. LoadTrack
        /// compares against it to decide whether the current track can be reused.
        /// </summary>
        public int TrackID = -1;
        /// <summary>
        /// One pool per car model index 0 to 3. Each pool is built with the argument 11, and the
        /// constructor puts 10 cars into each. RemoveCar indexes the pools by CarID and the replay
        /// loader by its model number, so both must stay in the range 0 to 3.
        /// </summary>
        public ObjectPool[] FreeCarsPool = { new ObjectPool(11), new ObjectPool(11), new ObjectPool(11), new ObjectPool(11) };
        public Options Options = new Options();

        /// <summary>
        /// Advanced every update together with the three surface-specific systems. Skid particles
        /// are only added to the water, dust and dirt sets below.
        /// </summary>
        private Particals Particals = new Particals();
        private Particals DustParticals = new Particals();
        private Particals WaterParticals = new Particals();
        private Particals DirtParticals = new Particals();
        
        /// <summary>
        /// Offscreen colour and depth target for normal-size reflection mode. CarsReflections swaps
        /// it with ScreenTemp each frame, so after the swap it holds the frame just drawn.
        /// </summary>
        private RenderTarget2D Screen;
        private RenderTarget2D ScreenTemp; //Используется для предыдущего кадра.

        /// <summary>
        /// The 1.5-times-taller pair used when Options.ReflectionsBigScreen is on. It is swapped
        /// the same way as the normal pair.
        /// </summary>
        private RenderTarget2D ScreenLarge;
        private RenderTarget2D ScreenLargeTemp;

        //Для отражений
        private Effect ReflectionsEffect;
        /// <summary>
        /// Cleared when the reflection shader fails to load. Every reflection branch checks it
        /// together with Options.Reflections, so a failed effect only switches reflections off.
        /// </summary>
        public bool ReflectionsWorks = true;

        //Подготовка средств для рендера
        private GraphicsDevice GraphicsDevice;
        private ContentManager Content;

        //Матрицы камеры
        public Matrix View;
        /// <summary>
        /// Stored by Draw and read in Update to build CameraFrustum.
        /// </summary>
        public Matrix Proj;
        /// <summary>
        /// Rebuilt in Update from the last drawn View and Proj. Each car tests itself against it to
        /// set its OnScreen flag.
        /// </summary>
        public BoundingFrustum CameraFrustum;

        private System.Random Rnd = new Random();
        
        //Подготовка позиций для рендера труб с дымком от выхлопа
        private List<Vector3> EffectsPositions = new List<Vector3>();

        //Тип вида камеры за LookAtCar
        public int CameraMod;

        /// <summary>
        /// Number of 2 ms steps taken in the current Update call. It is capped at 500 so one call
        /// never simulates more than about one second.
        /// </summary>
        private int UpdateCounter = 0;

        public bool DrawMiniMap;

        public Rectangle MiniMapRectangle;
        
        /// <summary>
        /// Height of the orbit camera from the previous call. UpdateCameraTrackLook blends toward
        /// it to smooth the vertical motion. It starts at 0, so the camera rises gradually after
        /// the first call.
        /// </summary>
        private float cam_track_look_z;

        //Главная сцена
        public Vector3 CamPos = new Vector3(300, 300, 100);
        /// <summary>
        /// Point the main camera looks at. It is set by the chase camera or the track orbit and
        /// passed to Matrix.CreateLookAt in Draw.
        /// </summary>
        public Vector3 CamLook = new Vector3(0, 0, 0);
        
        /// <summary>
        /// View matrix of the previous Draw, stored at the end of each frame.
        /// </summary>
        public Matrix ViewLast = Matrix.Identity;

        public bool DrawTrack = true;
        public bool DrawCars = true;
        public bool DrawCarControls;
        public bool DrawCarSpeedTime;
        public bool DrawMiniMapBackgroung;
        public bool DrawMiniMapPlayersNames;
        
        /// <summary>
        /// Own-physics cars are stepped only while this is true. Replay cars are stepped
        /// regardless.
        /// </summary>
        public bool UpdatePhysics = false;
        public bool UpdateParticals = false;
        public bool UpdateCamera = false;
        public bool UpdateRaceManager = false;
        /// <summary>
        /// Replay mode. It slows how far GameTime advances per step by ReplaySpeed, and it keeps
        /// replay cars from being removed when their replay ends.
        /// </summary>
        public bool UpdateFromReplay = false;

        /// <summary>
        /// Orbit the whole track instead of following LookAtCar. The orbit is recomputed in Update
        /// and again in Draw before the track is drawn.
        /// </summary>
        public bool CameraTrackLook = true;        
        /// <summary>
        /// Adds a clip-space shift to the projection so the scene appears offset to the right.
        /// </summary>
        public bool ProjCarSelectMod = true;
        
        //Обвертка для Time
        public long GameTime = DateTime.Now.Ticks;
        /// <summary>
        /// GameTime advances by 2 ms divided by this value on each step, so more steps are needed
        /// to reach the wall clock. For example, 2 means 1 ms of game time per step, so the cars
        /// move twice as fast, while 0.5 halves the speed.
        /// </summary>
        public float ReplaySpeed = 1;

        /// <summary>
        /// Alpha 201 of 255 makes the minimap backdrop about 79 % opaque black.
        /// </summary>
        public Color MiniMapBackgroundColor = new Color(0, 0, 0, 201);

        //Инициализация классов и моделей
        public EngineMain(GraphicsDevice _GraphicsDevice, SpriteBatch _SpriteBatch, SpriteFont _SpriteFont, ContentManager _Content)
        {
            // The device, sprite batch, font and content manager are only borrowed: the engine
            // never disposes them, and every later loader and render target uses this device.
            this.GraphicsDevice = _GraphicsDevice;
            this.SpriteBatch = _SpriteBatch;
            this.SpriteFont = _SpriteFont;
            this.Content = _Content;

            // SpriteRender and Sky get the shared Options instance, so a change to an option
            // affects them and the engine together.
            this.SpriteRender = new SpriteRender(this.Options, this.GraphicsDevice, this.Content);
            this.Sky = new Sky(this.SpriteBatch, this.Content);
            
            // All textures are loaded by content name. A missing asset throws out of the
            // constructor, because these loads are not wrapped in try blocks.
            this.Wheel = this.Content.Load<Texture2D>("Wheel");
            this.Pointer = this.Content.Load<Texture2D>("Pointer");
            this.CarControls = this.Content.Load<Texture2D>("Engine_Redline");
            this.CarInfo = this.Content.Load<Texture2D>("Panel");
            this.Checkpoint = this.Content.Load<Texture2D>("Checkpoint");
            
            this.CarShadowTexture = this.Content.Load<Texture2D>("Cars\\CarShadow");
            this.BrakeLight = this.Content.Load<Texture2D>("EffectsSprites\\BrakeLight");
            this.PapeShote = this.Content.Load<Texture2D>("EffectsSprites\\PapeShote");
            this.StartTimer = this.Content.Load<Texture2D>("StartTimer");

            this.WaterParticalsSprite = this.Content.Load<Texture2D>("Particals\\WaterSplash");
            this.DustParticalsSprite = this.Content.Load<Texture2D>("Particals\\Dust");
            this.DirtParticalsSprite = this.Content.Load<Texture2D>("Particals\\DirtPartical");

            // Tracks provides the list of track names that LoadTrack indexes by number.
            this.Tracks = new Tracks(this.Content);

            // Stays null if loading fails, and TrackContent then receives null.
            // TrackTxeturingWorks tells drawing code not to use the effect in that case.
            Effect MapEffect = null;
            try
            {
                // The compiled effect bytes are read from the content folder and built directly.
                // Applying pass 0 straight away makes an unsupported shader fail here, inside the
                // try, rather than during the first frame.
                MapEffect = new Effect(_GraphicsDevice, DataHalperAndroid.ReadFile("Content/Effects/MapEffect.mgfx"));
                MapEffect.CurrentTechnique.Passes[0].Apply();
            }
            catch
            {
                this.TrackTxeturingWorks = false;
            }

            // TrackContent is built after the map effect attempt so it can share that effect
            // across tracks.
            this.TrackContent = new TrackContent(this.GraphicsDevice, this.Content, MapEffect);
            this.Cars = new Cars(this.Content);
            this.CarSound = new CarSound(this.Content);
            this.CarShadow = new CarShadow(this.GraphicsDevice);

            // The render targets depend on the current viewport size, so they are created only
            // after the device state is settled.
            this.CreateScreenRT();

            try
            {
                // Built and applied the same way as the map effect. Any exception leaves
                // ReflectionsWorks false and ReflectionsEffect null.
                this.ReflectionsEffect = new Effect(_GraphicsDevice, DataHalperAndroid.ReadFile("Content/Effects/ReflectionsEffect.mgfx"));
                this.ReflectionsEffect.CurrentTechnique.Passes[0].Apply();

            }
            catch
            {
                this.ReflectionsWorks = false;
            }

            // Fills each of the four pools with 10 fresh cars of its model, 40 in all. Replays can
            // then take a car from a pool instead of building one on a background thread.
            for(int i=0;i<4;i++)
            for (int j = 0; j < 10; j++)
            {
                this.FreeCarsPool[i].FreeObject(this.Cars.GetCar(i));
            }
        }

        public void CreateScreenRT()
        {
            // The targets match the viewport size, so this must run again after the viewport
            // changes. The large pair is 1.5 times as tall for the big reflection mode. The old
            // targets are disposed first.
            if (this.Screen != null) { this.Screen.Dispose(); this.ScreenTemp.Dispose(); this.ScreenLarge.Dispose(); this.ScreenLargeTemp.Dispose(); }
            this.Screen = new RenderTarget2D(this.GraphicsDevice, this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24);
            this.ScreenTemp = new RenderTarget2D(this.GraphicsDevice, this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24);
            // For example, a 1280×720 viewport gives 1280×720 normal targets and 1280×1080 large
            // targets. The extra 360 rows hold scene content above the visible screen.
            this.ScreenLarge = new RenderTarget2D(this.GraphicsDevice, this.GraphicsDevice.Viewport.Width, (int)(this.GraphicsDevice.Viewport.Height * 1.5f), false, SurfaceFormat.Color, DepthFormat.Depth24);
            this.ScreenLargeTemp = new RenderTarget2D(this.GraphicsDevice, this.GraphicsDevice.Viewport.Width, (int)(this.GraphicsDevice.Viewport.Height * 1.5f), false, SurfaceFormat.Color, DepthFormat.Depth24);
        }

        /// <summary>
        /// _SizeHeight scales track height (Track.H ends up 150 times it) and _SizeHorizontal
        /// becomes MeterInPixel. With the defaults of 2, H is 300 and MeterInPixel is 2.
        /// </summary>
        public void LoadTrack(int _N, float _SizeHeight = 2, float _SizeHorizontal = 2)
        {
            // The loading text goes straight to the back buffer, and Present shows it at once,
            // because building a Track blocks this thread until it finishes.
            this.GraphicsDevice.SetRenderTarget(null);
            this.GraphicsDevice.Clear(Color.Black);

            this.SpriteBatch.Begin();
            this.SpriteBatch.DrawString(this.SpriteFont, "Loading...", new Vector2(50, this.GraphicsDevice.Viewport.Height - 100), Color.White);
            // A row of underscores starting at x = -5 draws a line across the screen under the
            // loading text.
            this.SpriteBatch.DrawString(this.SpriteFont, "_______________________________________________________________________________________________________________________________________________________", new Vector2(-5, this.GraphicsDevice.Viewport.Height - 80), Color.White);
            this.SpriteBatch.End();
            this.GraphicsDevice.Present();

            // A reload with the same index and exact same sizes keeps the loaded track and only
            // clears its wheel traces. Sizes are compared as floats with ==, so they must be
            // passed as the same values as before.
            if (this.TrackID == _N && 
                this.Track!=null &&
                this.Track.MeterInPixel == _SizeHorizontal &&
                this.Track.H == 150 * _SizeHeight)
            {
                this.Track.ResetTrace();
                return;
            }
            this.TrackID = _N;
            // The old track is disposed before the new one is built, so it must not be used after
            // this point.
            if (this.Track != null) this.Track.Dispose();
            this.Track = new Track(
                this.Tracks.TracksName[_N],
                this.GraphicsDevice,
                this.SpriteBatch,
                this.Options,
                this.Content,
                this.TrackContent,
                _SizeHeight,
                _SizeHorizontal);
        }

        /// <summary>
        /// Builds a new car of model _N through Cars.GetCar rather than the pool. It adds the car
        /// to RaceCars under the lock and returns it so the caller can set it up, for example as
        /// LookAtCar.
        /// </summary>
        public Car LoadCar(int _N)
        {
            Car c = this.Cars.GetCar(_N);
            lock (this.RaceCars)                      
                this.RaceCars.Add(c);
            return c;
        }

        /// <summary>
        /// Returns at once. The replay car shows up in RaceCars on some later frame, or never if
        /// the replay data is empty or fails to load.
        /// </summary>
        public void LoadCarFromReplay(int _N, byte[] _Replay)
        {
            Task.Factory.StartNew(new Action(() => LoadCarFromReplayThread(_N, _Replay)));
        }

        /// <summary>
        /// Runs on a pool thread at lowest priority so parsing a replay competes as little as
        /// possible with rendering.
        /// </summary>
        private void LoadCarFromReplayThread(int _N, byte[] _Replay)
        {
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;

            Car c = null;
            // The pool is shared with RemoveCar on the update thread, hence the lock. An empty
            // pool yields null, and a fresh car is then built from model _N.
            lock (FreeCarsPool) 
                c = (Car)FreeCarsPool[_N].GetObject();

            if (c == null) c = this.Cars.GetCar(_N);

            // FromReplay makes UpdateCar step the car from its recorded states.
            // RemoveAfterReplayEnd and the cleared ReplayEnd prepare it for removal when playback
            // finishes.
            c.FromReplay = true;
            c.ReplayEnd = false;
            c.RemoveAfterReplayEnd = true;  
            
            try
            {
                c.State.Load(_Replay);
                // A replay with no states is never added to the race. The car goes back to its
                // pool so it can be reused.
                if (c.State.CarStates == null || c.State.ReplayStateCount <= 0)
                {
                    FreeCarsPool[_N].FreeObject(c);
                    return;
                }
                lock (RaceCars)
                    RaceCars.Add(c);
            }
            catch
            {
                FreeCarsPool[_N].FreeObject(c);
            }
        }

        //Обновление параметров машин...
        public void Update()
        {
            // The whole update holds the RaceCars lock, so Draw and the replay loader wait until
            // the simulation step, removals, camera and culling for this frame are finished.
            lock (RaceCars)
            {
                long newTime = DateTime.Now.Ticks;
                float dtm = 0;
                UpdateCounter = 0;
                // Fixed physics step of 2 ms. Example: if 16 ms of wall time passed since the last
                // call, the loop runs 8 steps at ReplaySpeed 1.
                float step = 0.002f;
                while (GameTime < newTime)
                {
                    UpdateCounter++;
                    // After 500 steps GameTime jumps to now, so the step added next pushes it past
                    // newTime and the loop ends. A long stall, such as the first call after a slow
                    // load, costs at most about one simulated second instead of a growing backlog.
                    if (UpdateCounter >= 500) GameTime = newTime;
                    if (UpdateFromReplay)
                        GameTime += (long)(TimeSpan.TicksPerSecond * step / ReplaySpeed);
                    else
                        GameTime += (long)(TimeSpan.TicksPerSecond * step);

                    // dtm adds up the simulated seconds of all steps. The race manager and
                    // particles get it once, after the loop.
                    dtm += step;
                    if(RaceCars != null)
                    {
                        // All cars are stepped before any are removed, so an index shift from
                        // RemoveAt cannot make the stepping loop skip a car.
                        for (int i = 0; i < RaceCars.Count; i++)
                        {
                            UpdateCar(RaceCars[i], step);
                        }
                        // Removal pass. After each RemoveAt, i-- makes the loop revisit the same
                        // index, which now holds the next car.
                        for (int i = 0; i < RaceCars.Count; i++)
                        {
                            if (RaceCars[i].FromReplay)
                            {
                                if (RaceCars[i].State.CarStates == null)
                                {
                                    RemoveCar(i);
                                    i--;
                                    continue;
                                }
                                // Replays with fewer than 10 recorded states are dropped as too
                                // short to play.
                                if (RaceCars[i].State.ReplayStateCount < 10)
                                {
                                    RemoveCar(i);
                                    i--;
                                    continue;
                                }
                            }
                            // Ends any car whose ReplayEnd is still set. UpdateCar clears the flag
                            // for the watched car and in replay mode, so those cars stay.
                            if (RaceCars[i].ReplayEnd)
                            {
                                RemoveCar(i);
                                i--;
                            }
                        }
                    }
                    // The chase camera moves once per physics step, so its Lerp factors apply per
                    // 2 ms step. For example, mode 0 with factor 0.03 over 8 steps closes 1 −
                    // 0.97⁸ ≈ 22 % of the gap in a 16 ms frame.
                    UpdateCameraPos();
                }
                // The race manager is advanced once per frame with the total simulated time, not
                // once per physics step.
                if (RaceManager != null && UpdateRaceManager)
                {                    
                    RaceManager.Update(dtm);
                }
                if (UpdateParticals && this.Options.Particals)
                {
                    UpdateParticalsF(dtm);
                }

                if (UpdateCamera && CameraTrackLook) 
                {
                    UpdateCameraTrackLook();
                }
                // Uses the View and Proj stored by the previous Draw, so culling lags one frame
                // behind the camera moved above.
                UpdateCameraFrustrum();
                // Sets each car's OnScreen flag, which DrawCarsF checks before drawing shadows,
                // bodies, brake and exhaust sprites, and name tags.
                UpdateCarsOnScreen();

                // Engine sound follows only the watched car.
                this.CarSound.Update(LookAtCar);
            }// End of lock(RaceCars)
        }

        private void UpdateCameraFrustrum()
        {
            // The combined view-projection matrix gives the six clipping planes that cars are
            // tested against.
            this.CameraFrustum = new BoundingFrustum(this.View * this.Proj);
        }

        private void UpdateCarsOnScreen()
        {
            if (this.RaceCars == null)
                return;
            for (int i = 0; i < this.RaceCars.Count; i++)
            {                
                // Each car tests itself against the frustum and stores the result in its OnScreen
                // flag.
                this.RaceCars[i].UpdateCameraCollision(this.CameraFrustum);
            }
        }

        /// <summary>
        /// Runs while Update already holds the RaceCars lock. C# locks are re-entrant on the same
        /// thread, so taking it again does not block.
        /// </summary>
        private void RemoveCar(int _N)
        {
            lock (RaceCars)
            {
                // Releases the replay data first. The car then goes back to the pool for its
                // model, unless CarID is negative, in which case it is only dropped.
                RaceCars[_N].State.FreeReplay();
                if (RaceCars[_N].CarID >= 0)
                    lock (FreeCarsPool)
                        FreeCarsPool[RaceCars[_N].CarID].FreeObject(RaceCars[_N]);

                RaceCars.RemoveAt(_N);
            }
        }

        /// <summary>
        /// Own-physics cars move only when UpdatePhysics is on. Replay cars always advance through
        /// their recorded states.
        /// </summary>
        private void UpdateCar(Car _Car, float _Dt)
        {
            if (UpdatePhysics && !_Car.FromReplay)
            {
                _Car.Update(this.Track, _Dt, CamPos);
            }
            if (_Car.FromReplay)
            {
                _Car.Update(this.Track, _Dt, CamPos);
                if (_Car.ReplayEnd)
                {
                    // In replay mode, or for the watched car, ReplayEnd is cleared right after it
                    // is set, so Update's removal pass keeps the car.
                    if (UpdateFromReplay || _Car == LookAtCar) _Car.ReplayEnd = false;
                }
            }
        }
        
        /// <summary>
        /// Mode 0 chases 3 m behind and 1.5 m up. Mode 1 circles the car in its own frame at radius
        /// 5. Mode 2 circles in world axes. Modes 3 and 4 look from 5 m ahead and 5 m to the right
        /// or left. Mode 5 looks from 7 m ahead. Any other mode leaves cam at the origin.
        /// </summary>
        private void UpdateCameraPos()
        {
            Car c = this.LookAtCar;
            if (c != null)
            {
                Vector3 cam=Vector3.Zero;
                if (this.CameraMod == 0)
                {
                    cam = c.Physics.Position - c.Physics.CarDirection * 3 + Vector3.UnitZ * 1.5f;
                    cam = Vector3.Lerp(this.CamPos, cam, 0.03f);
                }
                if (this.CameraMod == 1)
                {
                    // GameTime is in 100 ns ticks, so dividing by 5·10⁷ turns 5 s into one radian.
                    // One full orbit then takes about 31 s. This mode has no Lerp and snaps to the
                    // orbit point.
                    cam = c.Physics.Position + (c.Physics.CarDirection * (float)Math.Sin(GameTime / 50000000.0) + c.Physics.CarRight * (float)Math.Cos(GameTime / 50000000.0)) * 5f + Vector3.UnitZ * 2;
                }
                if (this.CameraMod == 2)
                {
                    cam = c.Physics.Position + (Vector3.UnitX * (float)Math.Sin(GameTime / 50000000.0) + Vector3.UnitY * (float)Math.Cos(GameTime / 50000000.0)) * 5 + Vector3.UnitZ * 2;
                    cam = Vector3.Lerp(this.CamPos, cam, 0.1f);
                }
                if (this.CameraMod == 3)
                {
                    cam = c.Physics.Position + c.Physics.CarRight * 5 + c.Physics.CarDirection * 5 + Vector3.UnitZ * 1f;
                    cam = Vector3.Lerp(this.CamPos, cam, 0.01f);
                }
                if (this.CameraMod == 4)
                {
                    cam = c.Physics.Position - c.Physics.CarRight * 5 + c.Physics.CarDirection * 5 + Vector3.UnitZ * 1f;
                    cam = Vector3.Lerp(this.CamPos, cam, 0.01f);
                }
                if (this.CameraMod == 5)
                {//View from front
                    cam = c.Physics.Position + c.Physics.CarDirection * 7 + Vector3.UnitZ * 1f;
                    cam = Vector3.Lerp(this.CamPos, cam, 0.03f);
                }
                
                // Keeps the camera at least 0.5 m above the terrain under it. Track must be loaded
                // here, because there is no null check.
                float h = this.Track.GetHeigh(new Vector2(cam.X, cam.Y));
                cam.Z = Math.Max(h + 0.5f, cam.Z);

                this.CamPos = cam;
                CamLook = LookAtCar.Physics.Position + Vector3.UnitZ / 2;
            }
        }

        /// <summary>
        /// Circles the whole track. A point on the unit circle at 1/3 height is scaled to the track
        /// and centred on it. The height is sampled at a point slightly closer to the centre than
        /// the camera.
        /// </summary>
        private void UpdateCameraTrackLook()
        {
            if (this.CameraTrackLook)
            {
                if (this.Track != null)
                {
                    // One radian takes 1.5·10⁸ ticks, which is 15 s, so a full circle takes about
                    // 94 s.
                    this.CamPos = Vector3.UnitX * (float)Math.Sin(GameTime / 150000000.0) + Vector3.UnitY * (float)Math.Cos(GameTime / 150000000.0) + Vector3.UnitZ / 3;
                    Vector2 v = new Vector2(this.CamPos.X, this.CamPos.Y) / 2.1f;
                    this.CamPos /= 1.8f;
                    // Example: a 1000×800-pixel track with MeterInPixel 2 is 2000 m at its largest
                    // side. The camera then circles about 1111 m (2000/1.8) from the centre at
                    // (1000, 800), and the terrain is sampled about 952 m (2000/2.1) out.
                    this.CamPos *= Math.Max(this.Track.Width, this.Track.Height) * this.Track.MeterInPixel;
                    v *= Math.Max(this.Track.Width, this.Track.Height) * this.Track.MeterInPixel;
                    this.CamPos += new Vector3(this.Track.Width, this.Track.Height, 0) / 2 * this.Track.MeterInPixel;
                    v += new Vector2(this.Track.Width, this.Track.Height) / 2 * this.Track.MeterInPixel;
                    float h = this.Track.GetHeigh(v);
                    this.CamPos.Z = h + 150;
                    //По оси Z делаем плавную анимацию чтобы не подскачивало
                    this.CamPos.Z = MathHelper.Lerp(this.CamPos.Z, this.cam_track_look_z, 0.99f);
                    // The smoothed height can lag below rising terrain, so it is clamped to at
                    // least 2 m above the sampled ground.
                    if (this.CamPos.Z < h + 2) this.CamPos.Z = h + 2;

                    this.cam_track_look_z = this.CamPos.Z;
                    this.CamLook = new Vector3(this.Track.Width, this.Track.Height, 0) / 2 * this.Track.MeterInPixel;
                }
            }
        }

        /// <summary>
        /// dt is the simulated time of the whole frame. Only LookAtCar emits particles: at most one
        /// per skidding wheel that is on the ground, per call.
        /// </summary>
        private void UpdateParticalsF(float dt)
        {
            Particals.Update(dt);
            WaterParticals.Update(dt);
            DustParticals.Update(dt);
            DirtParticals.Update(dt);
            if (RaceCars != null)
                {
                    Car c = LookAtCar;
                    if (c!=null)
                    for (int i = 0; i < c.Physics.Elements.Count; i++)
                        if (c.Physics.Elements[i].Skid && !c.Physics.Elements[i].Fly)
                        {
                            // The test is equivalent to rand < 100·dt. With dt of 0.01 s or more a
                            // particle spawns every call. With dt = 0.005 s it spawns about half
                            // the time.
                            float Chance = (float)Rnd.NextDouble() / dt;
                            if (Chance < 100)
                            {
                                // Random offset within ±0.5 m across and ±0.35 m vertically around
                                // the wheel contact point.
                                Vector3 Pos = new Vector3((float)Rnd.NextDouble() - 0.5f, (float)Rnd.NextDouble() - 0.5f, (float)Rnd.NextDouble() - 0.5f) * new Vector3(1, 1, 0.7f);
                                Vector3 WPos = c.Physics.GetWheelPosition3D(i) + Pos;
                                int m = this.Track.GetMaterial(new Vector2(WPos.X, WPos.Y));
                                // Height is set to the absolute value of the vertical offset, so
                                // particles start 0 to 0.35 above z = 0, not above the terrain.
                                WPos.Z = Math.Abs(Pos.Z);
                                Particals.Partical p = new Particals.Partical(WPos, Vector3.Zero);
                                float s = c.Physics.Elements[i].SurfaceVelocity.Length();
                                // Lifetime grows with the wheel's sliding speed and is capped at
                                // 0.2 s. For example, 7 gives 0.1 s, and any value of 14 or more
                                // gives the 0.2 s cap.
                                p.LiveTime = s / 70f;
                                if (p.LiveTime > 0.2f) p.LiveTime = 0.2f;
                                
                                // Material 0 gives water, 1 and 3 give dust, and 2 and 5 give
                                // dirt. Any other material, such as 4, makes no particle.
                                switch (m)
                                {
                                    case 0: WaterParticals.AddPartical(p); break;
                                    case 1: DustParticals.AddPartical(p); break;
                                    case 2: DirtParticals.AddPartical(p); break;
                                    case 3: DustParticals.AddPartical(p); break;
                                    case 5: DirtParticals.AddPartical(p); break;
                                }
                            }
                        }
                }
        }

        //-----------------------
        //--            Now DrawingArea          --
        //-----------------------
        public void Draw()
        {
                // The whole frame is drawn under the RaceCars lock, so the car list cannot change
                // between the shadow, body, effect and label passes.
                lock (RaceCars)
                {

                    // Wheel traces are added to the track before the scene's render target is
                    // chosen.
                    if (this.Track != null && RaceCars != null && this.Options.DrawWheelsTrace)
                    {
                        this.Track.BeginDrawTrace();
                        foreach (Car c in RaceCars)
                        {
                            this.Track.DrawTrace(c, this.Wheel);
                        }
                        this.Track.EndDrawTrace();
                    }
                    
                    // With reflections on, the scene goes into the Temp target. The other target
                    // of the pair still holds the previous frame, which the reflection shader
                    // samples.
                    if (Options.Reflections && ReflectionsWorks)
                    {
                        if (Options.ReflectionsBigScreen)
                        {
                            GraphicsDevice.SetRenderTarget(ScreenLargeTemp);
                        }
                        else
                        {
                            GraphicsDevice.SetRenderTarget(ScreenTemp);
                        }
                    }
                    else
                    {
                        GraphicsDevice.SetRenderTarget(null);
                    }

                    // Falls back to watching the first car, so HUD and minimap code has a car to
                    // follow once any car is loaded.
                    if (this.LookAtCar == null && RaceCars != null && RaceCars.Count > 0) this.LookAtCar = RaceCars[0];

                    // Z is up in this world, so the camera's up vector is the Z axis.
                    Matrix _View = Matrix.CreateLookAt(CamPos, CamLook, new Vector3(0, 0f, 1));

                    Matrix _Proj;
                    if (!ProjCarSelectMod)
                    {
                        if (Options.Reflections && ReflectionsWorks && Options.ReflectionsBigScreen)
                        {
                            // 75° field of view, back-buffer aspect, near plane 0.1 and far plane
                            // 3000. In big-screen mode, moving clip y by −0.5 and scaling it by
                            // 2/3 maps [−1, 1] to [−1, 1/3]. The normal picture then fills the
                            // lower 2/3 of the 1.5-times-taller target, and the top third shows
                            // extra scene above.
                            _Proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(75), (GraphicsDevice.PresentationParameters.BackBufferWidth * 1f) / GraphicsDevice.PresentationParameters.BackBufferHeight, 0.1f, 3000)*
                                        Matrix.CreateTranslation(new Vector3(0, -0.5f, 0))*
                                        Matrix.CreateScale(new Vector3(1, 0.6666667f, 1));
                        }
                        else
                        {
                            _Proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(75), (GraphicsDevice.PresentationParameters.BackBufferWidth * 1f) / GraphicsDevice.PresentationParameters.BackBufferHeight, 0.1f, 3000);
                        }
                    }
                    else
                    {
                        if (Options.Reflections && ReflectionsWorks && Options.ReflectionsBigScreen)
                        {
                            // The last translation adds 0.2 to x after the perspective divide,
                            // which moves the picture right by 10 % of the target width.
                            _Proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(75), (GraphicsDevice.PresentationParameters.BackBufferWidth * 1f) / GraphicsDevice.PresentationParameters.BackBufferHeight, 0.1f, 3000) *
                            Matrix.CreateTranslation(new Vector3(0, -0.5f, 0)) *
                            Matrix.CreateScale(new Vector3(1, 0.6666667f, 1)) *
                            Matrix.CreateTranslation(new Vector3(0.2f, -0.0015f, 0));
                        }
                        else
                        {
                            _Proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(75), (GraphicsDevice.PresentationParameters.BackBufferWidth * 1f) / GraphicsDevice.PresentationParameters.BackBufferHeight, 0.1f, 3000) *
                                Matrix.CreateTranslation(new Vector3(0.2f, -0.0015f, 0));
                        }

                    }
                    
                    // Saved for the next Update, which builds the culling frustum from them.
                    View = _View;
                    Proj = _Proj;
                    
                    this.Sky.Draw(_View, _Proj, this.Track);
                    
                    if(DrawTrack)
                    if (Track != null)
                    {
                        // The orbit is recomputed here as well so the track is drawn from the
                        // newest orbit position.
                        if (CameraTrackLook)
                        {
                            UpdateCameraTrackLook();
                        }

                        this.Track.Draw(_View, _Proj, TrackTxeturingWorks);

                        if (Options.Reflections && ReflectionsWorks)
                        {
                            // Reflections are blended over the drawn track with depth testing but
                            // no depth writes, so they cannot hide geometry drawn later.
                            GraphicsDevice.BlendState = BlendState.AlphaBlend;
                            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                            
                            if (Options.ReflectionsBigScreen)
                            {
                                // Binds the target of the other pair member, which holds the
                                // previous frame, while this frame renders into the Temp target.
                                ReflectionsEffect.Parameters["Screen"].SetValue(ScreenLarge);
                            }
                            else
                            {
                                ReflectionsEffect.Parameters["Screen"].SetValue(Screen);
                            }

                            // The track mesh is scaled by MeterInPixel horizontally and by Track.H
                            // vertically. Both WVP and World use this same scale.
                            ReflectionsEffect.Parameters["WVP"].SetValue(Matrix.CreateScale(new Vector3(Track.MeterInPixel, Track.MeterInPixel, Track.H)) * _View * _Proj);
                            ReflectionsEffect.Parameters["World"].SetValue(Matrix.CreateScale(new Vector3(Track.MeterInPixel, Track.MeterInPixel, Track.H)));
                            ReflectionsEffect.Parameters["View"].SetValue(View);
                            ReflectionsEffect.Parameters["Projection"].SetValue(_Proj);
                            // Set to the transpose of the inverse of the camera View matrix.
                            ReflectionsEffect.Parameters["WorldIT"].SetValue(Matrix.Transpose(Matrix.Invert(View)));
                            // The minimap texture is passed to the shader as its material input.
                            ReflectionsEffect.Parameters["Material"].SetValue(Track.MiniMap);

                            // The parameters above are set even without track reflections, because
                            // DrawCarsF uses the same effect for car reflections.
                            if (Options.ReflectionsTrack)
                            {
                                Track.DrawReflections(_View, _Proj, TrackTxeturingWorks, ReflectionsEffect);
                            }
                        }
                        // Objects[0] is always drawn as flags and the rest as general objects, so
                        // the track must have at least one object list. Each later list is passed
                        // its index minus 1.
                        this.SpriteRender.DrawFlags(this.Track.Objects[0], this.Track, _View, _Proj);
                        for (int i = 1; i < this.Track.Objects.Count; i++)
                        {
                            this.SpriteRender.DrawObjects(
                                this.Track.Objects[i], 
                                this.Track, 
                                _View, 
                                _Proj,
                                this.CameraFrustum,
                                i - 1);
                        }
                    }

                    // Cars are drawn after the track and its objects so shadows and car
                    // reflections are laid over the finished ground.
                    this.DrawCarsF(_View, _Proj);

                    if (Options.Particals)
                    {
                        this.SpriteRender.Draw(this.WaterParticals, this.Track, _View, _Proj, this.WaterParticalsSprite);
                        this.SpriteRender.Draw(this.DustParticals, this.Track, _View, _Proj, this.DustParticalsSprite);
                        this.SpriteRender.Draw(this.DirtParticals, this.Track, _View, _Proj, this.DirtParticalsSprite);
                    }
                    
                    // Resolves the offscreen scene to the back buffer. The minimap and HUD that
                    // follow are drawn directly onto the screen.
                    this.CarsReflections();
                    //------------------------------------
                    this.DrawMinimap();
                    this.SpriteBatch.Begin();
                        this.DrawIntarface();
                    this.SpriteBatch.End();

                    // While the race manager is in state 0 a countdown sprite is shown. Example:
                    // StartTime −2.3 gives scale −0.3 + 2 = 1.7 and frame 3 − 2 = 1, read from x =
                    // 128 of the sheet.
                    if (this.RaceManager != null && this.RaceManager.State == 0)
                    {
                        // Within each second the scale grows from about 1 toward 2. For example,
                        // −2.9 gives 1.1 and −2.1 gives 1.9.
                        float Scale = -(-RaceManager.StartTime) % 1 + 2;
                        SpriteBatch.Begin();
                        SpriteBatch.Draw(StartTimer,
                            new Vector2(GraphicsDevice.Viewport.Width,
                            GraphicsDevice.Viewport.Height) / 2,
                            new Rectangle((3 - (int)(-RaceManager.StartTime)) * 128, 0, 128, 128),
                            Color.White,
                            0, new Vector2(64, 64),
                            1f * Scale,
                            SpriteEffects.None, 0f);
                        SpriteBatch.End();
                    }

                    ViewLast = _View;           

                }// End of lock(RaceCars)
        }

        /// <summary>
        /// The sprite transform maps a unit square onto MiniMapRectangle, so everything below is
        /// drawn in 0 to 1 coordinates.
        /// </summary>
        private void DrawMinimap()
        {
            Matrix _Proj = Matrix.CreateScale(new Vector3(this.MiniMapRectangle.Width, this.MiniMapRectangle.Height, 1)) *
                Matrix.CreateTranslation(new Vector3(this.MiniMapRectangle.X, this.MiniMapRectangle.Y, 0));

            if (this.DrawMiniMap && this.Options.DrawMiniMap)
            {
                // Track must be loaded when the minimap is enabled, because Track is used here
                // without a null check.
                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearWrap, DepthStencilState.None, RasterizerState.CullNone, null, _Proj);
                    if (this.DrawMiniMapBackgroung)
                    {
                        // One texel from the centre of the checkpoint texture, stretched over the
                        // unit square and tinted, serves as a plain backdrop.
                        SpriteBatch.Draw(Checkpoint, new Rectangle(0, 0, 1, 1), new Rectangle(Checkpoint.Width / 2, Checkpoint.Height / 2, 1, 1), MiniMapBackgroundColor);
                    }
                    // The map is mirrored horizontally. The origin is almost zero, so the texture
                    // fills the unit square.
                    SpriteBatch.Draw(this.Track.MiniMap, 
                        new Rectangle(0, 0, 1, 1), 
                        new Rectangle(0, 0, Track.MiniMap.Width, Track.MiniMap.Height),
                        Color.White,
                        0, new Vector2(Track.MiniMap.Width, Track.MiniMap.Height) / 20000000f,
                        SpriteEffects.FlipHorizontally,
                        0.0f);
                    // Converts world coordinates to the 0 to 1 minimap range. Negating x and
                    // adding 1 puts world x = 0 at the right edge, to match the mirrored texture.
                    Vector2 scl = new Vector2(1,1) / (new Vector2(Track.Width, Track.Height) * Track.MeterInPixel);
                    for (int j = 0; j < Track.Checkpoints.Count; j++)
                    {
                        Color c = Color.Green;
                        // The checkpoint the watched car is currently on is drawn in red.
                        if (LookAtCar != null && LookAtCar.State.Checkpoint == j)
                        {
                            c = Color.Red;
                        }
                        SpriteBatch.Draw(Checkpoint,
                        new Vector2(0, 0) + new Vector2(-Track.Checkpoints[j].Pos.X, Track.Checkpoints[j].Pos.Y) * scl + new Vector2(1, 0),
                    new Rectangle(0, 0, Checkpoint.Width, Checkpoint.Height), c, 0,
                    new Vector2(Checkpoint.Width, Checkpoint.Height) / 2, 0.001f, SpriteEffects.None, 0.0f);
                    }
                    for (int i = 0; i < this.RaceCars.Count; i++)
                    {
                        Car c = this.RaceCars[i];
                        if (c == this.LookAtCar)
                        {
                            // The watched car's pointer is drawn at three times the scale of the
                            // others. The rotation is negated and turned by 90° to match the
                            // mirrored x axis.
                            SpriteBatch.Draw(Pointer, new Vector2(0, 0) + new Vector2(-c.Physics.Position.X, c.Physics.Position.Y) * scl + new Vector2(1, 0),
                            new Rectangle(0, 0, Pointer.Width, Pointer.Height), Color.White, -c.Physics.CarRotationZ - MathHelper.PiOver2,
                            new Vector2(Pointer.Width, Pointer.Height) / 2, 0.0003f, SpriteEffects.None, 0.0f);
                        }
                        else
                        {
                            SpriteBatch.Draw(Pointer, new Vector2(0, 0) + new Vector2(-c.Physics.Position.X, c.Physics.Position.Y) * scl + new Vector2(1, 0),
                            new Rectangle(0, 0, Pointer.Width, Pointer.Height), Color.White * 1, -c.Physics.CarRotationZ - MathHelper.PiOver2,
                            new Vector2(Pointer.Width, Pointer.Height) / 2, 0.0001f, SpriteEffects.None, 0.0f);
                        }
                    }

                    if (DrawMiniMapPlayersNames)
                    {
                        for (int i = 0; i < this.RaceCars.Count; i++)
                        {
                            Car c = this.RaceCars[i];
                            if (c != this.LookAtCar)
                            {
                                Color color = Color.White * 0.7f;
                                // The name is offset by 10 and −30 world units before scaling,
                                // which places it above and to one side of the pointer.
                                SpriteBatch.DrawString(this.SpriteFont, c.State.PlayerName, new Vector2(-c.Physics.Position.X + 10, c.Physics.Position.Y - 30) * scl + new Vector2(1, 0), color, 0f, new Vector2(0, 0), 0.0013f, SpriteEffects.None, 0.0f);
                            }
                        }
                    }
                SpriteBatch.End();
            }
        }

        /// <summary>
        /// Culling distances: shadows and reflections only within 50, name tags within 250.
        /// </summary>
        private void DrawCarsF(Matrix _View, Matrix _Proj)
        {
            float DistMaxShadow = 50;
            float DistMaxReflect = 50;
            float DistMaxDraw = 250;
            

            if (this.DrawCars)
            {
                if (this.RaceCars != null)
                {
                    for (int i = 0; i < this.RaceCars.Count; i++)
                    {                        
                        if (this.RaceCars[i].OnScreen)
                        {
                            // The distance is checked only for on-screen cars, so shadows are
                            // drawn for at most the visible cars within 50.
                            float d = Vector3.Distance(this.CamPos, this.RaceCars[i].Physics.Position);
                            if (d > DistMaxShadow) continue;
                            this.CarShadow.DrawToTrack(this.RaceCars[i], this.CarShadowTexture, this.Track, _View, _Proj);
                        }
                    }

                    // Shadows may leave cull or depth state changed, so state is reset before the
                    // car bodies.
                    this.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                    this.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

                    for (int i = 0; i < this.RaceCars.Count; i++)
                    {                        
                        if (this.RaceCars[i].OnScreen)
                        {
                            Car c = this.RaceCars[i];                           

                            // Render state is set before every car because the reflection overlay
                            // of the previous car changes depth and blending.
                            this.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                            this.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                            this.GraphicsDevice.BlendState = BlendState.Opaque;
                            c.Draw(this.Track, _View, _Proj);


                            if (Options.Reflections && ReflectionsWorks && Options.ReflectionsCars)                            
                            {
                                float d = Vector3.Distance(CamPos, RaceCars[i].Physics.Position);
                                // This continue only skips the reflection overlay, because it is
                                // the last step in the loop body.
                                if (d > DistMaxReflect) continue;
                                this.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                                this.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                                this.GraphicsDevice.BlendState = BlendState.AlphaBlend;
                                c.Render.DrawEffect(c.Physics, _View, _Proj, ReflectionsEffect);
                            }

                        }
                    }

                    // EffectsPositions is a reused buffer that grows on demand. Only its first ni
                    // entries belong to the current pass.
                    int ni = 0;
                    for (int i = 0; i < this.RaceCars.Count; i++)
                    {
                        if (this.RaceCars[i].OnScreen)
                        {
                            Car c = this.RaceCars[i];
                            if (c.Physics.Brake != 0)
                            {
                                for (int j = 0; j < c.Physics.Elements.Count; j++)
                                {
                                    Wheel w = c.Physics.Elements[j];
                                    // Each wheel element marked as a brake effect gives a
                                    // brake-light position for a car whose Brake is non-zero.
                                    if (w.Effect && w.EffectBrake)
                                    {
                                        if (this.EffectsPositions.Count <= ni)
                                            this.EffectsPositions.Add(c.Physics.GetWheelPosition3D(j));
                                        else
                                            this.EffectsPositions[ni] = c.Physics.GetWheelPosition3D(j);
                                        ni++;
                                    }
                                }
                            }
                        }
                    }
                    // Brake-light sprites are drawn at size 0.3 from the first ni positions.
                    this.SpriteRender.Draw(this.EffectsPositions, ni, 0.3f, BrakeLight, _View, _Proj);                

                    // The exhaust pass fills the same buffer again from index 0, overwriting brake
                    // positions that have already been drawn.
                    ni = 0;
                    for (int i = 0; i < this.RaceCars.Count; i++)
                    {
                        if (this.RaceCars[i].OnScreen)
                        {
                            Car c = this.RaceCars[i];
                            if (c.Physics.Brake != 0)
                            {
                                for (int j = 0; j < c.Physics.Elements.Count; j++)
                                {
                                    Wheel w = c.Physics.Elements[j];
                                    if (w.Effect && w.EffectExhaustPipe && c.Physics.EngineShotPower < 1f)
                                    {
                                        if (this.EffectsPositions.Count <= ni)
                                            this.EffectsPositions.Add(c.Physics.GetWheelPosition3D(j));
                                        else
                                            this.EffectsPositions[ni] = c.Physics.GetWheelPosition3D(j);
                                        ni++;
                                    }
                                }
                            }
                        }
                    }
                    this.SpriteRender.Draw(this.EffectsPositions, ni, 0.3f, PapeShote, _View, _Proj);
                    SpriteBatch.Begin();
                    // View and projection are combined once to project every name tag.
                    Matrix M = _View * _Proj;
                    float Scale = 0.5f;
                    for (int i = 0; i < this.RaceCars.Count; i++)
                    {
                        float d = Vector3.Distance(CamPos, RaceCars[i].Physics.Position);
                        if (d > DistMaxDraw) continue;
                        if (LookAtCar != RaceCars[i])
                        {
                            if (RaceCars[i].OnScreen)
                            {
                                Car c = RaceCars[i];

                                Vector4 v = Vector4.Transform(c.Physics.Position, M);
                                // A car behind the camera has non-positive clip z, so it is
                                // skipped before the divide by w.
                                if (v.Z <= 0) continue;
                                v /= v.W;
                                v.Y = -v.Y;
                                // Maps normalized coordinates to pixels, with y flipped because
                                // the screen's y axis points down. For example, (0, 0) on a
                                // 1280×720 viewport gives (640, 360).
                                v = (v + Vector4.One) * 0.5f * new Vector4(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0, 0);
                                string Nick = c.State.PlayerName;
                                Vector2 Size = SpriteFont.MeasureString(Nick) * Scale;
                                // The label fades with distance. At d = 125 the alpha is 0.5 and
                                // the name sits 45 px above the car, because 50·0.5 + 20 = 45.
                                SpriteBatch.DrawString(SpriteFont, Nick, new Vector2(v.X, v.Y - 50 * (1 - d / DistMaxDraw) - 20) - Size * 0.5f, Color.White * (1 - d / DistMaxDraw), 0, Vector2.Zero, Scale, SpriteEffects.None, 0f);
                                string Time = c.State.RaceTime.ToString("0.0") + "s";
                                Vector2 Size2 = SpriteFont.MeasureString(Time) * Scale;
                                // The race time, with one decimal, is placed under the name by the
                                // scaled height of the name text.
                                SpriteBatch.DrawString(SpriteFont, Time, new Vector2(v.X, v.Y - 50 * (1 - d / DistMaxDraw) - 28 + Size.Y) - Size2 * 0.5f, Color.White * (1 - d / DistMaxDraw), 0, Vector2.Zero, Scale, SpriteEffects.None, 0f);
                            }
                        }
                    }
                    SpriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Swaps each pair so that Screen or ScreenLarge now holds the frame just drawn. The old
        /// target becomes the Temp target the next frame draws into.
        /// </summary>
        private void CarsReflections()
        {
            if (Options.Reflections && ReflectionsWorks)
            {
                GraphicsDevice.SetRenderTarget(null);

                if (Options.ReflectionsBigScreen)
                {
                    RenderTarget2D t = ScreenLargeTemp;
                    ScreenLargeTemp = ScreenLarge;
                    ScreenLarge = t;
                }
                else
                {
                    RenderTarget2D t = ScreenTemp;
                    ScreenTemp = Screen;
                    Screen = t;
                }

                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);

                if (Options.ReflectionsBigScreen)
                {
                    // The tall target is drawn at −H/2, so its top third is off-screen and the
                    // bottom H rows, where the normal picture lies, fill the screen.
                    SpriteBatch.Draw(ScreenLarge, new Vector2(0, -GraphicsDevice.Viewport.Height/2), Color.White);
                }
                else
                {
                    // The normal target is stretched to the viewport with point sampling.
                    SpriteBatch.Draw(Screen, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                }
                SpriteBatch.End();
            }
        }

        /// <summary>
        /// Must run inside the SpriteBatch.Begin and End that Draw wraps around it.
        /// </summary>
        private void DrawIntarface()
        {
            if (LookAtCar != null)
            {
                if (DrawCarSpeedTime)
                {
                    float scale = 0.5f;
                    // Velocity length times 3.6 converts m/s to km/h. For example, 25 m/s shows
                    // 90.
                    int Speed = (int)(LookAtCar.Physics.Velocity.Length() * 3.6f);
                    // Seconds and one tenth, both truncated. For example, 12.37 shows "12.3".
                    string Time = ((int)LookAtCar.State.RaceTime) + "." + ((int)((LookAtCar.State.RaceTime % 1) * 10));
                    
                    SpriteBatch.Draw(CarInfo, new Rectangle(0, 0, 256, 128), Color.White);
                    // Throttle picks one of the 128×64 frames in a grid four frames wide. For
                    // example, egas 0.5 gives j = 11, which is column 3, row 2, read from (384,
                    // 128).
                    int j = (int)(Math.Abs(LookAtCar.Physics.egas) * 22);
                    SpriteBatch.Draw(this.CarControls, new Rectangle(0, 0, 256, 128), new Rectangle(j % 4 * 128, j / 4 * 64, 128, 64), Color.White);
                    SpriteBatch.DrawString(SpriteFont, "" + Speed, new Vector2(93, 2), new Color(220, 00, 00), 0, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
                    SpriteBatch.DrawString(SpriteFont, Time != null ? Time : "", new Vector2(93, 32), new Color(220, 00, 00), 0, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
                    // The lap counter is capped at the race's lap total, so a finished car never
                    // shows more laps than the race has.
                    if (RaceManager != null) SpriteBatch.DrawString(SpriteFont, "" + Math.Min((LookAtCar.State.Lap), RaceManager.Laps) + "/" + RaceManager.Laps, new Vector2(93, 62), new Color(220, 00, 00), 0, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
                }
            }
        }

    }// End of Class EngineMain

} // End of Namespase
