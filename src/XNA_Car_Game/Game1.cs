/*
 * Runs the car game's top-level loop: it loads content and the engine, switches the GUI between
 * menus through the MenuState and RaceMod numbers, turns mouse, on-screen button and touch input
 * into car steering, gas and brake, and layers menu graphics over the engine's drawing. Button
 * callbacks change SelectTrack, SelectCar and SelectChallenge, then rebuild the matching menu
 * through MenuOptions and reconfigure Engine's camera and drawing flags. RaceEnd records results
 * in GameState and saves them. In challenge races while online, Update polls a server for replays
 * and adds them to the race.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Car_Engine;
using GUI;


namespace XNA_Car_Game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        SpriteFont spriteFont;
        BasicEffect BasicEffect;

        public Track Track;
        public Car Car;
        public CarControls Controls;
        public int SelectTrack;
        public int SelectCar;
        public int SelectChallenge;

        /// <summary>
        /// Challenge races (RaceMod 1) read their target time from Challenges and upload replays.
        /// Time trials (RaceMod 2) award places and money through GameState.
        /// </summary>
        public int RaceMod;// 0-none, 1-race, 2-TimeTrial
      
        GUI.GUI Gui;
        public Button ButtonSelect;
        public Button ButtonBuyCar;

        MenuOptions MenuOptions;

        /// <summary>
        /// Screen selector read throughout Update and Draw. The shown code uses 0 for the main
        /// menu, 1 for map selection, 2 for car selection, 3 while driving, 4 after a time trial
        /// and 5 for options; 6, 7, 10 and 13 are tested but never set here.
        /// </summary>
        public int MenuState;
        public int Gear;

        EngineMain Engine;   
                   
        public float RaceTime;
        public int RacePlace;
        public int Prize;
        public bool ChallengeComplite;
        public float ChallengeTargetTime;

        Texture2D Results;
        Texture2D MainMenuTexture;

        public OnlineOptions Online = new OnlineOptions();

        public GameState GameState = new GameState();
        public Challenges Challenges = new Challenges();

        public bool NewMapOpen;

        Random Rnd = new Random();

        /// <summary>
        /// Starts true but LoadContent sets it to false, so mouse steering is off unless something
        /// sets it again.
        /// </summary>
        public bool ControlsMouse = true;

        public Texture2D Pixel;
        
        //Buttons
        public Button ControlBLeft;
        public Button ControlBRight;
        public Button ControlBGas;
        public Button ControlBBrake;

        public float Fps;

        public AndroidGameActivity Activity2;


        #region Replay

        /// <summary>
        /// Tick count of the last completed replay download. It starts at 0, so the first request
        /// is not delayed.
        /// </summary>
        long LastLoadReplay;        
        HTTPClient LoadReplayHTTP;

        #endregion

        #region Autopilot

        public Autopilot Autopilot = new Autopilot();
        public Autopilot BestAutopilot = new Autopilot();

        public float AutopilotTime = float.MaxValue;
        public float AutopilotTargetTime = 100;

        #endregion

        /// <summary>
        /// The SERVER_URL environment variable overrides the fixed default. Request paths such as
        /// "Challenge3/AddReplay/" are appended directly, so the value needs its trailing slash.
        /// </summary>
        string ServerUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://203.0.113.10:81/";

        public bool NeedReloadMap;

        float EGT;
        int gc;

        /// <summary>
        /// Full screen with a variable time step and no vsync, so Update and Draw run as often as
        /// the device allows; this is why Fps is measured from each frame's elapsed time.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.IsFullScreen = true;            

            this.IsFixedTimeStep = false;
            graphics.SynchronizeWithVerticalRetrace = false;

            IsMouseVisible = true;
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {                 
            base.Initialize();
        }

        /// <summary>
        /// Needs spriteBatch and Engine to exist already, because the GUI and MenuOptions are built
        /// from them; LoadContent calls it only after both are created. The main menu is built last
        /// so it is the first screen shown.
        /// </summary>
        void LoadGui()
        {
            Gui = new GUI.GUI(GraphicsDevice, spriteBatch);
            
            Gui.Style.Button = Content.Load<Texture2D>("GUI\\Button2");
            Gui.Style.Frame = Content.Load<Texture2D>("GUI\\Frame");
            Gui.Style.Form = Content.Load<Texture2D>("GUI\\Form");
            Gui.Style.TextBox = Content.Load<Texture2D>("GUI\\TextBox");
            Gui.Style.CheckBox = Content.Load<Texture2D>("GUI\\CheckBox");
            Gui.Style.Pixel = Content.Load<Texture2D>("Wheel");
            Gui.Style.Font = Content.Load<SpriteFont>("spriteFont1");

            MenuOptions = new MenuOptions(this, Engine, Gui);
            MenuOptions.CreateMainMenu();
            
        }
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Hands the Android activity to the file helper before any Load call below, such as
            // Engine.Options.Load and GameState.Load, touches storage.
            Activity2 = Game.Activity;
            AndroidFileIO.DataHalperAndroid.Activity = Game.Activity;

            Activated += new EventHandler<EventArgs>(Activate);


            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            spriteFont = Content.Load<SpriteFont>("spriteFont1");
            BasicEffect = new BasicEffect(GraphicsDevice);

            Results = Content.Load<Texture2D>("Results");
            Pixel = Content.Load<Texture2D>("Wheel");
            MainMenuTexture = Content.Load<Texture2D>("MainMenu2");

            Engine = new EngineMain(GraphicsDevice, spriteBatch, spriteFont, Content);
            Controls = new CarControls(GraphicsDevice, spriteBatch, Pixel, Content.Load<Texture2D>("steering_wheel"), Engine);

            LoadGui();

            // When saved options cannot be loaded, the first-run menu replaces the main menu that
            // LoadGui just built.
            if (!Engine.Options.Load())
            {
                MenuOptions.CreateFirstLoadMenu();
            }


            GameState.Load();
            
            SelectTrack = 0;
            SelectCar = 0;

            ControlsMouse = false; 

            // Background thread, so it does not keep the process alive when the game exits.
            Thread GCThread = new Thread(GCCollectThread);
            GCThread.IsBackground = true;
            GCThread.Priority = ThreadPriority.Highest;
            GCThread.Start();
            


        }


        /// <summary>
        /// Forces a generation-0 collection every 100 ms for as long as the process runs; the loop
        /// has no exit condition.
        /// </summary>
        void GCCollectThread()
        {
            while (true)
            {
                
                GC.Collect(0);
                Thread.Sleep(100);
            }

        }


        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Signatures taking a GUIElement match the GUI's button callbacks; the element argument is
        /// not used.
        /// </summary>
        public void NewGame(GUIElement _Element)
        {
            Gui.Reset();

            MenuOptions.CreateChallengeMenu();
        }

        public void Options(GUIElement _Element)
        {
            MenuState = 5;

            MenuOptions.CreateOptionsGraphycsMenu();
        }
        public void OptionsBack(GUIElement _Element)
        {
            MenuState = 0;

            MenuOptions.CreateMainMenu();
        }

        /// <summary>
        /// Loads the selected track with the arguments 2, 2 (the same pair Update uses when no
        /// track was loaded before) and sets the engine to a preview mode: no physics, a
        /// track-looking camera, no HUD or minimap. ButtonSelect is changed only in time-trial
        /// mode, where it is disabled and reads "Lock" until the track is in GameState.MapOpen.
        /// </summary>
        public void MapSelectChangeTrack()
        {
            #region Track

            Engine.LoadTrack(SelectTrack, 2, 2);

            Engine.UpdatePhysics = false;
            Engine.DrawTrack = true;
            Engine.UpdateCamera = true;
            Engine.DrawCarControls = false;
            Engine.DrawCarSpeedTime = false;
            Engine.ProjCarSelectMod = true;
            Engine.CameraTrackLook = true;
            Engine.DrawMiniMap = false;
            #endregion

            #region GUI

            if (RaceMod == 2)
            {
                if (GameState.MapOpen.Contains((byte)SelectTrack))
                {
                    ButtonSelect.Enable = true;
                    ButtonSelect.Visible = true;
                    ButtonSelect.Text = "Select";
                }
                else
                {
                    ButtonSelect.Enable = false;
                    ButtonSelect.Visible = true;
                    ButtonSelect.Text = "Lock";
                }
            }
            #endregion

        }
        /// <summary>
        /// Wraps around the track list: with 3 tracks, index 2 goes to 0.
        /// </summary>
        public void MapSelectPlus(GUIElement _Element)
        {            
            SelectTrack++;

            if (SelectTrack >= Engine.Tracks.Count)
            {
                SelectTrack = 0;
            }

            MenuOptions.CreateSelectMapMenu();
        }
        /// <summary>
        /// Wraps backwards: with 3 tracks, index 0 goes to 2.
        /// </summary>
        public void MapSelectMinus(GUIElement _Element)
        {
            SelectTrack--;

            if (SelectTrack < 0)
            {
                SelectTrack = Engine.Tracks.Count - 1;
            }

            MenuOptions.CreateSelectMapMenu();
        }

        public void MapSelect(GUIElement _Element)
        {            
            MenuState = 2;

            CarSelectChangeCar();
        }
        public void MapBack(GUIElement _Element)
        {

            MenuState = 0;            

            MenuOptions.CreateMainMenu();
        }
        /// <summary>
        /// Replaces Engine.RaceCars with an empty list, so replay cars from an earlier race are
        /// dropped. It then loads the chosen car at the start line as the camera target, using
        /// camera mode 2.
        /// </summary>
        public void CarSelectChangeCar()
        {
            #region car

            Engine.RaceCars = new List<Car>();

            Car = Engine.LoadCar(SelectCar);
            Car.State.PlayerName = Online.PlayerName;

            Engine.Track.SetCarToStart(Car.Physics, true);
            Engine.LookAtCar = Car;

            Engine.DrawCars = true;
            Engine.UpdateCamera = true;
            Engine.CameraMod = 2;
            Engine.ProjCarSelectMod = true;
            Engine.DrawCarControls = false;
            Engine.DrawCarSpeedTime = false;
            Engine.CameraTrackLook = false;
            Engine.DrawMiniMap = false;
            #endregion

            // The menu is rebuilt before the button states below are set, so those settings apply
            // to the buttons ButtonSelect and ButtonBuyCar reference after the rebuild.
            MenuOptions.CreateSelectCarMenu();


            #region GUI
            // Unlocked cars can be selected. Locked ones show a disabled "Lock" button plus a
            // visible buy button. Ids are stored as bytes in CarOpen.
            if (GameState.CarOpen.Contains((byte)SelectCar))
            {
                ButtonSelect.Enable = true;
                ButtonSelect.Visible = true;
                ButtonSelect.Text = "Select";
                ButtonBuyCar.Enable = false;
                ButtonBuyCar.Visible = false;
            }
            else
            {
                ButtonSelect.Enable = false;
                ButtonSelect.Visible = true;
                ButtonSelect.Text = "Lock";
                ButtonBuyCar.Enable = true;
                ButtonBuyCar.Visible = true;
            }
            #endregion
        }

        public void CarSelectPlus(GUIElement _Element)
        {
            SelectCar++;

            if (SelectCar >= Engine.Cars.Count)
            {
                SelectCar = 0;
            }

            CarSelectChangeCar();
        }
        public void CarSelectMinus(GUIElement _Element)
        {
            SelectCar--;

            if (SelectCar < 0)
            {
                SelectCar = Engine.Cars.Count - 1;
            }

            CarSelectChangeCar();
        }
        public void CarBack(GUIElement _Element)
        {
            MenuState = 1;

            MenuOptions.CreateSelectMapMenu();

            MapSelectChangeTrack();
        }

        /// <summary>
        /// Deducts the price and unlocks the car only if enough money is held; otherwise nothing
        /// changes. The view is refreshed in both cases so the buttons reflect ownership. This
        /// method does not save GameState.
        /// </summary>
        public void CarBuy(GUIElement _Element)
        {
            if (GameState.Money >= Engine.Cars.Prizes[SelectCar])
            {
                GameState.Money -= Engine.Cars.Prizes[SelectCar];
                GameState.CarOpen.Add((byte)SelectCar);
            }

            CarSelectChangeCar();
        }

        public void RaceBack(GUIElement _Element)
        {
            MenuState = 2;

            MenuOptions.CreateSelectCarMenu();

            CarSelectChangeCar();
        }
        public void RaceStart()
        {

        }

        /// <summary>
        /// The race time is the last entry of CheckpointsTimes, so that list must be non-empty when
        /// this is called.
        /// </summary>
        public void RaceEnd()
        {
            float Time = Car.State.CheckpointsTimes[Car.State.CheckpointsTimes.Count - 1];
            
            if (RaceMod == 1)
            {
                NewMapOpen = false;
                ChallengeComplite = false;

                ChallengeTargetTime = Challenges.LChallenges[SelectChallenge].TargetTime1;
                RaceTime = Time;
                // Only TargetTime1 decides success, and an equal time counts as a pass.
                if (Time <= Challenges.LChallenges[SelectChallenge].TargetTime1)
                {
                    // Progress advances only when the newest open challenge is beaten. With
                    // ChallengeOpen 3, winning challenge 3 makes it 4, while winning challenge 1
                    // leaves it at 3.
                    if (SelectChallenge == GameState.ChallengeOpen)
                    {
                        GameState.ChallengeOpen++;
                    }

                    if (!GameState.MapOpen.Contains((byte)SelectTrack))
                    {
                        GameState.MapOpen.Add((byte)SelectTrack);
                        NewMapOpen = true;
                    }

                    ChallengeComplite = true;
                }

                // With 10 challenges, this holds after challenge 9 raises ChallengeOpen to 10.
                if (GameState.ChallengeOpen == Challenges.LChallenges.Count && GameState.ChallengeOpen - 1 == SelectChallenge)
                {
                    MenuOptions.CreateAllChallengeCompliteMenu();
                }
                else
                {
                    MenuOptions.CreateRaceEndChallengeMenu();
                }


                byte[] Data = Car.State.SaveRace();
                if (Online.OnlineModEnable == true)
                {
                    // The request is started and its object is not kept, so nothing here checks
                    // whether the upload succeeds.
                    new HTTPClient(ServerUrl + "Challenge" + SelectChallenge + "/AddReplay/", Data);
                }

            }
            if (RaceMod == 2)
            {
                // Prize first holds the money before NewLapTime and then the difference. For
                // example, 500 before and 650 after gives a prize of 150.
                Prize = GameState.Money;

                byte Place = Engine.Tracks.TracksState[SelectTrack].GetPlace(Time);

                GameState.NewLapTime(new GameState.MapTime((byte)SelectTrack, Time, Place), Engine.Tracks.TracksState[SelectTrack]);
                RacePlace = Place;
                RaceTime = Time;

                Prize = GameState.Money - Prize;

                MenuState = 4;

                MenuOptions.CreateRaceEndTimeTrialMenu();
            }

            // Runs for every RaceMod, so unlocks, challenge progress, purchases made since the
            // last save and lap times are written together here.
            GameState.Save();
        }

        /// <summary>
        /// Overload with the GUI callback signature; it forwards to Game.Exit.
        /// </summary>
        public void Exit(GUIElement _Element)
        {
            Exit();
        }


        /// <summary>
        /// Polled every Update. It starts at most one GetReplay request at a time, only in
        /// challenge mode, only when online and in one of the menu states listed below. A new
        /// request needs 15 seconds (150,000,000 ticks of 100 ns) since the last response and fewer
        /// than 5 cars in Engine.RaceCars.
        /// </summary>
        void LoadReplayFromServer()
        {
            if (Online.OnlineModEnable == false)
            {
                return;
            }
            if ((MenuState != 3 && MenuState != 7 && MenuState != 13) || RaceMod != 1)
            {
                return;
            }

            DateTime NowTime = DateTime.Now;
            if (NowTime.Ticks - LastLoadReplay > 150000000 && LoadReplayHTTP == null)
            {
                if (Engine.RaceCars.Count < 5)
                {
                    LoadReplayHTTP = new HTTPClient(ServerUrl + "Challenge" + SelectChallenge + "/GetReplay/", null);
                }
            }

            // The response is consumed only once Car exists. Clearing LoadReplayHTTP afterwards
            // lets the next request start once the 15-second gap has passed; empty responses are
            // discarded but still restart that gap.
            if (Car != null && LoadReplayHTTP != null && LoadReplayHTTP.IsRady() == true)
            {
                LastLoadReplay = DateTime.Now.Ticks;
                if (LoadReplayHTTP.ResponseLenght > 0 && LoadReplayHTTP.ResponseData != null && LoadReplayHTTP.ResponseData.Length > 0)
                {
                    Engine.LoadCarFromReplay(SelectCar, LoadReplayHTTP.ResponseData);
                }
                LoadReplayHTTP = null;
            }
        }
        /// <summary>
        /// Runs when the game is activated again. Reloading is deferred to the next Update through
        /// NeedReloadMap, and the engine's TrackID is set to -1 before that reload.
        /// </summary>
        private void Activate(object s, EventArgs e)
        {
            NeedReloadMap = true;
            if (Engine != null)
            {
                Engine.TrackID = -1;
            }
            

        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // XNA runs Update on the game thread, so this raises that thread's priority on the
            // first frame and whenever it changes.
            if (Thread.CurrentThread.Priority != ThreadPriority.Highest)
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
            }
            // Moving average of frame rate. With Fps 50 and a 10 ms frame (1000/10 = 100), the
            // result is 50 + 0.1 × 50 = 55.
            Fps = MathHelper.Lerp(Fps, 1000 / (float)gameTime.ElapsedGameTime.TotalMilliseconds, 0.1f);

            // A NaN is the only value not equal to itself. A zero-length frame makes Fps infinite,
            // and the next Lerp then yields NaN, which this resets to 0.
            if (Fps != Fps)
            {
                Fps = 0;
            }
            
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
               MenuOptions.Back();
            }
            LoadReplayFromServer();

            KeyboardState KeyboardState = Keyboard.GetState();
            MouseState MouseState = Mouse.GetState();
            

            float WheelAngle = 0;
            float Gas = 0;

            if (ControlsMouse)
            {
                // Steering comes from the horizontal offset from screen centre, and gas from the
                // vertical one, where above centre is positive. On 1280×720 with the mouse at
                // (340, 210): (640 − 340)/600 = 0.5 steering and (210 − 360)/−300 = 0.5 gas,
                // before CalcWheelAngle adjusts both.
                WheelAngle = -MouseState.X + GraphicsDevice.Viewport.Width / 2;
                Gas = MouseState.Y - GraphicsDevice.Viewport.Height / 2;

                WheelAngle /= 600;
                Gas /= -300;

                CarControlsCasual.CalcWheelAngle(Car, ref WheelAngle, ref Gas);

                if (MouseState.LeftButton == ButtonState.Pressed)
                {
                    WheelAngle = 0;
                }
            }
            // On-screen buttons add to whatever mouse steering produced: ±π/4 for steering and ±1
            // for gas.
            if (ControlBLeft != null && ControlBLeft.PressedLeft)
            {
                WheelAngle -= MathHelper.Pi / 4;
            }
            if (ControlBRight != null && ControlBRight.PressedLeft)
            {
                WheelAngle += MathHelper.Pi / 4;
            }
            if (ControlBGas != null && ControlBGas.PressedLeft)
            {
                Gas++;
            }
            if (ControlBBrake != null && ControlBBrake.PressedLeft)
            {
                Gas--;
            }

            float Force = 0;
            if (KeyboardState.IsKeyDown(Keys.Up) || KeyboardState.IsKeyDown(Keys.W))
            {
                Force += 300;
            }
            if (KeyboardState.IsKeyDown(Keys.Down) || KeyboardState.IsKeyDown(Keys.S))
            {
                Force -= 300;
            }
            if (KeyboardState.IsKeyDown(Keys.LeftShift) || KeyboardState.IsKeyDown(Keys.RightShift))
            {
                Force *= 5;
            }


            // Input reaches the car only while driving and only with the left mouse button
            // released. A negative Gas becomes braking: Gas −0.4 sets Brake 0.4 and Gas 0.
            if (Car != null && MenuState == 3 && MouseState.LeftButton == ButtonState.Released)
            {
                Car.Physics.WheelsAngle = WheelAngle;
                if (Gas > 0)
                {
                    Car.Physics.Gas = Gas;
                    Car.Physics.Brake = 0;
                }
                else
                {
                    Car.Physics.Gas = 0;
                    Car.Physics.Brake = -Gas;
                }

            }


            TouchCollection TouchPanelState = TouchPanel.GetState();

            if (MenuState == 3 || MenuState == 10)
            {
                Engine.CarSound.Enable = true;
            }
            else
            {
                Engine.CarSound.Enable = false;
            }

            // The control rectangles are refreshed every frame, but touch driving input is read
            // only in state 3.
            Controls.UpdateRectanges();
            if (MenuState == 3)
            {
                Controls.Update(Car, TouchPanelState);

            }


                        
            
            // Draws three 100-point plots on the options screen, so each of those GUI elements
            // needs at least 100 children. Elements[1] is the response curve y =
            // (x·WheelMultipler)^WheelOrder capped at 1: with multiplier 1 and order 2, x = 0.5
            // gives 0.25. Elements[2] is a vertical line at the current steering input.
            // Elements[3] is a horizontal line at the response for that input.
            if (MenuState == 5 && MenuOptions.WheelScreen != null)
            {
                GUIElement WheelElements;


                WheelElements = MenuOptions.WheelScreen.Elements[1];
                for (int i = 0; i < 100; i++)
                {
                    WheelElements.Elements[i].Rectangle.Position = new Vector2((float)i / 100, (float)Math.Min(Math.Pow(i * Engine.Options.WheelMultipler / 100, Engine.Options.WheelOrder), 1));
                }

                WheelElements = MenuOptions.WheelScreen.Elements[2];
                for (int i = 0; i < 100; i++)
                {
                    WheelElements.Elements[i].Rectangle.Position = new Vector2((float)Math.Min(Math.Abs(WheelAngle), 1), (float)i / 100);
                }

                WheelElements = MenuOptions.WheelScreen.Elements[3];
                for (int i = 0; i < 100; i++)
                {
                    WheelElements.Elements[i].Rectangle.Position = new Vector2((float)i / 100, (float)Math.Min(Math.Pow(Math.Abs(WheelAngle * Engine.Options.WheelMultipler), Engine.Options.WheelOrder), 1));
                }



            }

            Gui.Update(TouchPanelState);

            // Rebuilds the screen render target and reloads the track after activation. An
            // existing track keeps its scale, passed as H/150 and MeterInPixel; without one, the
            // same 2, 2 used by the preview is passed.
            if (NeedReloadMap)
            {
                Engine.CreateScreenRT();
                if (Engine.Track != null)
                {
                    Engine.LoadTrack(SelectTrack, Engine.Track.H / 150f, Engine.Track.MeterInPixel);
                }
                else
                {
                    Engine.LoadTrack(SelectTrack, 2, 2);
                }

                NeedReloadMap = false;
            }

            // Runs after all input, GUI and reload steps, so the engine sees this frame's
            // controls.
            Engine.Update();

            base.Update(gameTime);
        }

        


        protected override void Draw(GameTime gameTime)
        {
            // The engine scene is drawn first; everything below is layered on top of it.
            Engine.Draw();

            #region Draw Debug Autopilot            

            // Debug overlay for the autopilot's current Bezier segment. It uses Car's position, so
            // Car must be set whenever autopilot points exist.
            if (Autopilot.Points.Count != 0)
            {
                BezierCurve2D Bezier = Autopilot.Points[Autopilot.CurrentPoint].Bezier;                
                Bezier.Draw(GraphicsDevice, BasicEffect, Engine.View, Engine.Proj, Car.Physics.Position.Z);            
            }

            #endregion
               
            #region Main Menu

            if (MenuState== 0 || MenuState == 6)
            {
                spriteBatch.Begin();
                // The background is centred and scaled by the larger ratio so it covers the whole
                // screen and overflow is cropped. For a 1280×720 screen and a 1024×1024 texture,
                // the ratios are 1.25 and about 0.70, so the scale is 1.25.
                spriteBatch.Draw(MainMenuTexture, new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height) / 2,
                                 new Rectangle(0, 0, MainMenuTexture.Width, MainMenuTexture.Height), Color.White, 0,
                                 new Vector2(MainMenuTexture.Width, MainMenuTexture.Height) / 2,
                                 Math.Max((float)GraphicsDevice.Viewport.Width / (float)MainMenuTexture.Width, (float)GraphicsDevice.Viewport.Height / (float)MainMenuTexture.Height), SpriteEffects.None, 0);

                spriteBatch.End();
            }

            #endregion

            #region New Game Menu

            if (MenuState == 1)
            {
                spriteBatch.Begin();

                spriteBatch.End();
            }

            #endregion

            #region Options Menu

            if (MenuState == 5)
            {
                spriteBatch.Begin();
                // Takes a single texel of the Pixel texture and stretches it over the screen,
                // tinted half-transparent black, to dim the scene behind the options GUI.
                spriteBatch.Draw(Pixel, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
                                 new Rectangle(0, 0, 1, 1), new Color(0, 0, 0, 0.5f));

                spriteBatch.End();
            }

            #endregion

            #region Play car

            
            if (MenuState == 3)
            {
                Controls.Draw();
            }
            #endregion


            Gui.Draw();
            
            #region Options Menu Finish - FPS

            // Drawn after Gui.Draw so the frame-rate text sits above the options GUI.
            if (MenuState == 5)
            {
                spriteBatch.Begin();
                spriteBatch.DrawString(spriteFont, "FPS: " + Fps, new Vector2(10, 50), Color.White);

                spriteBatch.End();
            }

            #endregion

            base.Draw(gameTime);
        }
    }
}
