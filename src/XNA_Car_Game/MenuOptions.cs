/*
 * Builds every menu screen of the game on one shared GUI tree. Each Create method clears the GUI,
 * adds buttons, labels, images, check boxes and sliders whose sizes are in relative units unless a
 * unit is switched to Pixel, and records a number in Game.MenuState. Back reads that number to
 * pick the screen to return to, so each new screen needs a matching number and Back case. Some
 * screens also load a track or car, or switch Engine drawing and camera flags. Call order matters:
 * SelectChallenge loads the challenge's track and car before CreateSelectChallengeMenu reads them,
 * and StartRace builds a RaceManager before CreateRaceMenu. Option widgets write directly into
 * Engine.Options, which Back saves when leaving the options screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_Car_Game
{
    /// <summary>
    /// Keeps the game, engine and GUI passed to the constructor, plus a few labels and one panel
    /// that handlers still need after the screen that made them is built. Every other widget is
    /// reachable only through the GUI tree until the next Gui.Reset.
    /// </summary>
    class MenuOptions
    {
        /// <summary>
        /// Shared game object, used for reading and writing the menu state number, the selected
        /// challenge, track and car, save data such as money and map times, and the handlers that
        /// several buttons forward to.
        /// </summary>
        public Game1 Game;
        public Car_Engine.EngineMain Engine;
        public GUI.GUI Gui;
        /// <summary>
        /// Assigned by both the spectate and replay screens before any slider can change it.
        /// ReplaySpeedChange writes its Text, so that handler must not run before one of those
        /// screens has set this field.
        /// </summary>
        GUI.Lable ReplaySpeedLable;
        /// <summary>
        /// Assigned in the controls screen just before SteeringWheelOrderChange is first called
        /// there, because the handler writes this label's Text. The same holds for
        /// SteeringWheelMultipler and its handler.
        /// </summary>
        GUI.Lable SteeringWheelOrder;
        GUI.Lable SteeringWheelMultipler;
        /// <summary>
        /// Public, so code outside this class can reach it. Built by the controls screen as a
        /// centred panel holding one image and three groups of 100 small dots each.
        /// </summary>
        public GUI.GUIElement WheelScreen;

        /// <summary>
        /// Only stores the three references; no widgets are built until one of the Create methods
        /// is called.
        /// </summary>
        public MenuOptions(Game1 _Game, Car_Engine.EngineMain _Engine, GUI.GUI _Gui)
        {
            Game = _Game;
            Engine = _Engine;
            Gui = _Gui;
        }

        /// <summary>
        /// Title screen with four stacked buttons on the left, a translucent panel behind them, and
        /// a clickable image on the right.
        /// </summary>
        public void CreateMainMenu()
        {
            // Every screen starts with Gui.Reset and then adds its own widgets to Gui.MainElement.
            Gui.Reset();
            GUI.Button b;
            GUI.Image i;

            // Backing panel made from the one-pixel texture tinted dark with alpha 150. With
            // Center on both axes, the position is an offset from the centre, so -0.25 places the
            // panel in the left half behind the buttons.
            i = new GUI.Image();
                i.Texture = Game.Pixel;
                i.Rectangle.Position = new Vector2(-0.25f, 0);
                i.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                i.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                i.Rectangle.Size = new Vector2(0.5f, 0.575f);
                i.Color = new Color(10, 13, 10, 150);
                Gui.MainElement.Add(i);

            // Shared dark tint for three of the buttons; "Single race" gets a lighter grey
            // instead.
            Color C = new Color(10, 10, 10);
            // Right-half image loaded from the content pipeline. A left click on it opens a market
            // details page.
            i = new GUI.Image();
                i.Rectangle.Position = new Vector2(0.25f, 0);
                i.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                i.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                i.Rectangle.Size = new Vector2(0.45f, 0.575f);
                i.Texture = Game.Content.Load<Texture2D>("GUI\\AD");
                i.ClickLeftEvent += delegate(GUI.GUIElement _e) 
                {
                    // Builds a view intent for a market URI and starts it through Game.Activity2,
                    // so the page opens outside the game.
                    Android.Content.Intent marketIntent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                    marketIntent.SetData(Android.Net.Uri.Parse("market://details?id=com.rally_champions_3"));
                    Game.Activity2.StartActivity(marketIntent);
                };
            Gui.MainElement.Add(i);

            // The four buttons are centred with x offsets from -0.23 to -0.27 and y offsets of
            // -1/6, -1/18, 1/18 and 1/6. That gives a step of 1/9 (about 0.111); with a height of
            // 0.1, about 0.011 of space is left between buttons.
            b = new GUI.Button();
                b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Position = new Vector2(-0.23f, -1 / 6f);
                b.Rectangle.Size = new Vector2(1 / 3f, 0.1f);
                // Resizing and dragging are turned off so the user cannot rearrange the layout;
                // most buttons in this class do the same.
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Color = C;
                b.Text = "Challenge";
                // Sets RaceMod to 1 before showing the challenge grid; see EnterChallengeMod.
                b.ClickLeftEvent += EnterChallengeMod;
                Gui.MainElement.Add(b);

            b = new GUI.Button();
                b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Position = new Vector2(-0.24f, -1 / 18f);
                b.Rectangle.Size = new Vector2(1 / 3f, 0.1f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Color = new Color(100, 100, 100);
                b.Text = "Single race";
                b.ClickLeftEvent += EnterSingleRaceMod;
                Gui.MainElement.Add(b);

            b = new GUI.Button();
                b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Position = new Vector2(-0.26f, 1 / 18f);
                b.Rectangle.Size = new Vector2(1 / 3f, 0.1f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Color = C;
                b.Text = "Options";
                // The options and exit buttons forward straight to handlers on Game, which must
                // accept the clicked GUIElement.
                b.ClickLeftEvent += Game.Options;
                Gui.MainElement.Add(b);

            b = new GUI.Button();
                b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                b.Rectangle.Position = new Vector2(-0.27f, 1 / 6f);
                b.Rectangle.Size = new Vector2(1 / 3f, 0.1f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Color = C;
                b.Text = "Exit";
                b.ClickLeftEvent += Game.Exit;
                Gui.MainElement.Add(b);

                // State 0 has no case in Back, so Back does nothing while this screen is shown.
                Game.MenuState = 0;
        }

       
        /// <summary>
        /// Grid of challenge buttons plus online-mode and nickname controls at the top. Each
        /// button's text is either its challenge index or "Lock", which is what SelectChallenge
        /// relies on.
        /// </summary>
        public void CreateChallengeMenu()
        {
            Gui.Reset();
            GUI.Image I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = new Color(47, 70, 70, 200);
            Gui.MainElement.Add(I);

            GUI.Button b = new GUI.Button();
            // H counts buttons in creation order and becomes the challenge index shown on each
            // unlocked button.
            int H = 0;
            int row = 4;
            // Rows start at 1, not 0, so with row = 4 there are 3 rows of 7 buttons, 21 in all
            // (indices 0 to 20), and the top quarter stays free for the header controls.
            for (int i = 1; i < row; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    b = new GUI.Button();
                        // x = 1/28 + j/7 and y = 1/12 + i/4. For example, i = 1, j = 0 gives
                        // (0.036, 0.333), and i = 3, j = 6 gives (0.893, 0.833).
                        b.Rectangle.Position = new Vector2(1 / (4f * 7) + j / 7f, 1 / (3f * row) + i / ((float)row));
                        // Width 1/14 is half a column of width 1/7; height is 1/10 because row + 1
                        // = 5.
                        b.Rectangle.Size = new Vector2(1 /( 2f*7f), 1/(2f*(row+1)));                      
                        b.Resizer.Resizeble = false;
                        b.Mover.Moveble = false;
                        // Challenges up to and including GameState.ChallengeOpen are playable.
                        // Those before it are tinted GreenYellow, and the one equal to it is red
                        // to mark the newest unlocked challenge.
                        if (Game.GameState.ChallengeOpen >= H)
                        {
                            
                            b.Lable.Color = Color.GreenYellow;
                            if (Game.GameState.ChallengeOpen == H)
                            {
                                b.Lable.Color = Color.Red;
                            }
                            // The plain index as text, because SelectChallenge parses it back with
                            // int.Parse.
                            b.Text = H+"";
                        }
                        else 
                        {
                            // Locked buttons still get the click handler, and SelectChallenge
                            // returns early when it sees this exact text.
                            b.Text = "Lock";
                        }
                        b.ClickLeftEvent += SelectChallenge;                        
                        Gui.MainElement.Add(b);
                        // H advances for locked buttons too, so indices stay aligned with grid
                        // positions.
                        H++;
                }
            }

            // Disabled button used as a frame: the nickname text box below is added to it as a
            // child rather than to MainElement.
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(1 / 18f, 0.08f);
                b.Rectangle.Size = new Vector2(3f / 8f, 1 / 6f);
            b.ClickLeftEvent += Back;
            b.Enable = false;
                Gui.MainElement.Add(b);

            // The check box starts from Game.Online.OnlineModEnable and writes every change
            // straight back to it. That flag later decides whether the challenge detail screen
            // offers Spectate.
            GUI.CheckBox r = new GUI.CheckBox();
            r.Rectangle.Position = new Vector2(0.06555556f, 0.099999994f); 
            r.Text = "Enable Online Mod ";
            r.Checked = Game.Online.OnlineModEnable;
            r.CheckedChangeEvent += delegate(GUI.CheckBox _Cb, bool _Checked)
            {
                Game.Online.OnlineModEnable = _Checked;
            };
            Gui.MainElement.Add(r);

            GUI.Lable NicknameLable = new GUI.Lable();
            NicknameLable.Rectangle.Position = new Vector2(0.06555556f, 0.16333333f);
            NicknameLable.Text = "Nickname: ";
            Gui.MainElement.Add(NicknameLable);

            // BeforeEnd on X measures the 0.03 offset from the parent's right edge. StickVertical
            // with a centred Y lines the box up with the nickname label's row.
            GUI.TextBox Tb = new GUI.TextBox();
            Tb.Rectangle.Position = new Vector2(0.03f, 0f);
                Tb.Rectangle.Size = new Vector2(1.8f, 0.3f);
                Tb.Rectangle.StickVertical = NicknameLable;
                Tb.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                Tb.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
            Tb.Text = Game.Online.PlayerName;
                // Each click adds a new Kayboard seeded with the current text. On entry it copies
                // the text into both the box and Game.Online.PlayerName, which SelectChallenge and
                // StartRace later copy onto the player's car.
                Tb.ClickLeftEvent += delegate(GUI.GUIElement _E) 
                {
                    GUI.Kayboard K = new GUI.Kayboard(Tb.Text);
                    Gui.MainElement.Add(K);
                    K.EventTextEnter +=delegate(string _Text) 
                    {
                        Tb.Text = _Text;
                        Game.Online.PlayerName = Tb.Text;
                    };
                };
                // Here b is still the disabled frame button from above, so the text box becomes
                // its child.
                b.Add(Tb);

            // The Back button on this screen leads to the main menu through state 6.
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0.775f, 0.1f);
                b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Text = "Back";
                b.ClickLeftEvent += Back;
                Gui.MainElement.Add(b);
 
            Game.MenuState = 6;
        }

        /// <summary>
        /// Click handler for the grid buttons. It loads the chosen challenge's track and car and
        /// then shows its detail screen.
        /// </summary>
        public void SelectChallenge(GUI.GUIElement _Element)
        {
            // Locked buttons carry the text "Lock" and do nothing.
            if (((GUI.Button)_Element).Text == "Lock")
            { return; }
            // The button text is the challenge index set in CreateChallengeMenu, so 0 to 20 for
            // the 21 buttons, used to index Game.Challenges.LChallenges.
            int Select = int.Parse(((GUI.Button)_Element).Text);
            Game.SelectChallenge = Select;
                // Engine.RaceCars is replaced with an empty list before loading, so the spectate
                // and replay car cycling starts from a fresh list for this challenge.
                Engine.RaceCars = new List<Car_Engine.Car>();
                     // The track comes from the challenge's map id and its two size values.
                     // Game.SelectTrack is set to the same map so later screens can look up times
                     // and targets for it.
                     Engine.LoadTrack(Game.Challenges.LChallenges[Select].Map, Game.Challenges.LChallenges[Select].SizeHeight, Game.Challenges.LChallenges[Select].SizeHorizontal);
                     Game.SelectTrack = Game.Challenges.LChallenges[Select].Map;
                     // Game.Car and Game.SelectCar both come from the challenge's car id, so the
                     // player cannot choose a car in challenge mode.
                     Game.Car = Engine.LoadCar(Game.Challenges.LChallenges[Select].Car);
                     Game.Car.State.PlayerName = Game.Online.PlayerName;
                     Game.SelectCar = Game.Challenges.LChallenges[Select].Car;
                     Engine.LookAtCar = Game.Car;
                     // Places the newly loaded car on the track start; it must come after both
                     // LoadTrack and LoadCar.
                     Engine.Track.SetCarToStart(Game.Car.Physics, true);

            // Built last because it reads Game.SelectChallenge, set above, for the laps and target
            // time.
            CreateSelectChallengeMenu();
        }

        /// <summary>
        /// Challenge detail screen over a live 3D preview. It shows laps and target time, Start,
        /// Back and optionally Spectate, and puts the engine into a preview mode with physics off
        /// and a minimap.
        /// </summary>
        public void CreateSelectChallengeMenu()
        {
            // Viewport size in pixels, used to fit the left panel above a square minimap.
            float W = Game.GraphicsDevice.Viewport.Width;
            float H = Game.GraphicsDevice.Viewport.Height;

            Gui.Reset();

            GUI.Button b = new GUI.Button();
            GUI.Image I = new GUI.Image();
            GUI.Lable L = new GUI.Lable();

            I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = new Color(0, 0, 0, 201);
            // The width is relative (0.25), but the height is switched to pixels and set to H -
            // 0.25W, so the panel ends exactly where the minimap begins. At 1280x720 the minimap
            // is 320x320 at y = 400, and the panel is 400 pixels tall.
            I.Rectangle.Size = new Vector2(0.25f, H - 0.25f * W);
            I.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
            I.Mover.Moveble = false;
            I.Resizer.Resizeble = false;
            Gui.MainElement.Add(I);

              
            // Translucent strip across the top three quarters of the width that holds the buttons.
            I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = new Color(0, 0, 0, 100);
            I.Rectangle.Position = new Vector2(0.25f, 0);
            I.Rectangle.Size = new Vector2(0.75f, 0.25f);
            I.Mover.Moveble = false;
            I.Resizer.Resizeble = false;
            Gui.MainElement.Add(I);


            L = new GUI.Lable();
                L.Rectangle.Position = new Vector2(0.01f, 0.05f);
            // Both values come from the challenge chosen in SelectChallenge.
            L.Text = "Laps: " + Game.Challenges.LChallenges[Game.SelectChallenge].Laps;
                Gui.MainElement.Add(L);

            L = new GUI.Lable();
                L.Rectangle.Position = new Vector2(0.01f, 0.15f);
            L.Text = "Target time: " + Game.Challenges.LChallenges[Game.SelectChallenge].TargetTime1;
                Gui.MainElement.Add(L);
               

            // Game also keeps a reference to the Start button in ButtonSelect.
            Game.ButtonSelect = b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0.8269231f, 0.04f);
                b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Text = "Start";
                b.ClickLeftEvent += StartRace;
                Gui.MainElement.Add(b);

                // Spectate is offered only with online mode enabled. At x 0.6875 and width 1/8 it
                // ends at 0.8125, just left of Start at 0.827.
                if(Game.Online.OnlineModEnable)
                {
                    b = new GUI.Button();
                    b.Rectangle.Position = new Vector2(.6875f, 0.04f);
                    b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                    b.Resizer.Resizeble = false;
                    b.Mover.Moveble = false;
                    b.Text = "Spectate";
                    b.ClickLeftEvent += delegate(GUI.GUIElement _E) 
                    {
                        CreateSpectateMenu();
                    };
                    Gui.MainElement.Add(b);
                }

                b = new GUI.Button();
                    b.Rectangle.Position = new Vector2(0.3125f, 0.04f);
                    b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                    b.Resizer.Resizeble = false;
                    b.Mover.Moveble = false;
                    b.Text = "Back";
                    b.ClickLeftEvent += Back;
                    Gui.MainElement.Add(b);

                    // State 7 makes Back rebuild the challenge grid.
                    Game.MenuState = 7;

                    // Preview settings: physics updates off, track, cars and minimap with player
                    // names drawn, and the car-select camera mode on. CreateSpectateMenu turns
                    // several of these off again, and coming back here through Back turns them on
                    // again.
                    Engine.UpdatePhysics = false;
                    Engine.DrawTrack = true;
                    Engine.UpdateCamera = true;
                    Engine.DrawCarControls = false;
                    Engine.DrawCarSpeedTime = false;
                    Engine.ProjCarSelectMod = true;
                    Engine.CameraTrackLook = true;
                    Engine.DrawMiniMap = true;
                    Engine.DrawMiniMapBackgroung = true;
                    Engine.DrawMiniMapPlayersNames = true;
                    // Square minimap of side 0.25W in the bottom-left corner, directly under the
                    // left panel sized above.
                    Engine.MiniMapRectangle = new Rectangle(0, (int)(H-0.25f*W),(int)(W*0.25f),(int)(W*0.25f));
                    Engine.DrawCars = true;
                    Engine.UpdateFromReplay = false;
                    Engine.CameraMod = 1;
        }
        
        /// <summary>
        /// Spectator screen. In challenge mode it has controls to switch the followed car, plus a
        /// column of camera buttons on the right edge, a Back button and the replay speed label.
        /// </summary>
        public void CreateSpectateMenu()
        {
            Gui.Reset();
            GUI.Button b;

            // The car-cycling controls exist only in challenge mode (RaceMod 1).
            if (Game.RaceMod == 1)
            {
                b = new GUI.Button();
                // Kept in a separate local because b is reassigned for the next buttons; the click
                // handlers below must keep updating this name button.
                GUI.Button player_name = b;
                b.Text = Engine.LookAtCar.State.PlayerName;
                if (Engine.LookAtCar == Game.Car)
                {
                    b.Lable.Color = Color.GreenYellow;
                }
                b.Rectangle.Position = new Vector2(2 / 5f, 0f);
                b.Rectangle.Size = new Vector2(1 / 5f, 1 / 10f);
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                // Clicking the name jumps back to the player's own car, so the GreenYellow tint
                // always applies here.
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    Engine.LookAtCar = Game.Car;
                    player_name.Text = Engine.LookAtCar.State.PlayerName;
                    if (Engine.LookAtCar == Game.Car)
                    {
                        player_name.Lable.Color = Color.GreenYellow;
                    }
                };
                Gui.MainElement.Add(b);

                b = new GUI.Button();
                b.Text = "<<<";
                b.Rectangle.Position = new Vector2(2 / 5f - 0.06f, 0f);
                b.Rectangle.Size = new Vector2(3 / 50f, 1 / 10f);
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    // Finds LookAtCar's index in Engine.RaceCars. If the car is not in the list,
                    // sel stays 0, so <<< jumps to the last car and >>> to index 1.
                    int sel = 0;
                    for (int i = 0; i < Engine.RaceCars.Count; i++)
                    {
                        if (Engine.LookAtCar == Engine.RaceCars[i])
                        { sel = i; break; }
                    }
                    // Steps back with wraparound. With 3 cars and index 0, sel becomes -1 and then
                    // 2. This assumes RaceCars holds at least one car.
                    sel--;
                    if (sel < 0)
                    { sel = Engine.RaceCars.Count - 1; }
                    // The name turns GreenYellow for the player's own car and White for any other,
                    // so the label always shows whose car the camera follows.
                    Engine.LookAtCar = Engine.RaceCars[sel];
                    player_name.Text = Engine.LookAtCar.State.PlayerName;
                    if (Engine.LookAtCar == Game.Car)
                    {
                        player_name.Lable.Color = Color.GreenYellow;
                    }
                    else
                        player_name.Lable.Color = Color.White;
                };
                Gui.MainElement.Add(b);

                b = new GUI.Button();
                b.Text = ">>>";
                b.Rectangle.Position = new Vector2(3 / 5f, 0f);
                b.Rectangle.Size = new Vector2(3 / 50f, 1 / 10f);
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    int sel = 0;
                    for (int i = 0; i < Engine.RaceCars.Count; i++)
                    {
                        if (Engine.LookAtCar == Engine.RaceCars[i])
                        { sel = i; break; }
                    }
                    // Steps forward with wraparound. With 3 cars and index 2, sel becomes 3 and
                    // then 0.
                    sel++;
                    if (sel >= Engine.RaceCars.Count)
                    { sel = 0; }
                    Engine.LookAtCar = Engine.RaceCars[sel];
                    player_name.Text = Engine.LookAtCar.State.PlayerName;
                    if (Engine.LookAtCar == Game.Car)
                    {
                        player_name.Lable.Color = Color.GreenYellow;
                    }
                    else
                        player_name.Lable.Color = Color.White;
                };
                Gui.MainElement.Add(b);
            }
                       
            // Six text-less camera buttons stacked at y 0.4 to 0.9 on the right edge, setting
            // CameraMod to 3, 4, 5, 0, 1 and 2 from top to bottom.
            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.4f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            // BeforeEnd with x 0 puts each button flush against the right edge of the screen.
            b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 3;
            };
            Gui.MainElement.Add(b);
              
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0, 0.5f);
                b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    Engine.CameraMod = 4;
                };
                Gui.MainElement.Add(b);
              
                b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0, 0.6f);
                b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    Engine.CameraMod = 5;
                };
                Gui.MainElement.Add(b);
                  
             b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0, 0.7f);
                b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    Engine.CameraMod = 0;
                };
                Gui.MainElement.Add(b);

             b = new GUI.Button();
                 b.Rectangle.Position = new Vector2(0, 0.8f);
                 b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                 b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                 b.Mover.Moveble = false;
                 b.Resizer.Resizeble = false;
                 b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                 {
                     Engine.CameraMod = 1;
                 };
                 Gui.MainElement.Add(b);

             b = new GUI.Button();
                 b.Rectangle.Position = new Vector2(0, 0.9f);
                 b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                 b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                 b.Mover.Moveble = false;
                 b.Resizer.Resizeble = false;
                 b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                 {
                     Engine.CameraMod = 2;
                 };
                 Gui.MainElement.Add(b);


            // Two buttons share the top-right slot. The one added second carries the "Back" text
            // and the Back handler.
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0, 0f);
                b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                Gui.MainElement.Add(b);
 
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0, 0f);
                b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
                b.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                b.Text = "Back";
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += Back;
                Gui.MainElement.Add(b);

            // Anchored to the bottom-right corner and moved 1/20 in from the right edge, the width
            // of the button column, so it sits just left of it.
            ReplaySpeedLable = new GUI.Lable();
                ReplaySpeedLable.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
                ReplaySpeedLable.Rectangle.Y.Type = GUI.GUIValueTypes.BeforeEnd;
                ReplaySpeedLable.Rectangle.Position = new Vector2(1 / 20f, 0);
                Gui.MainElement.Add(ReplaySpeedLable);

            // Switches from the preview back to race-like viewing: speed and time drawn, minimap
            // background and car-select camera off, particles on, and camera mode 2 to start with.
            Engine.DrawCarSpeedTime = true;
            Engine.DrawMiniMapBackgroung = false;
            Engine.CameraTrackLook = false;
            Engine.ProjCarSelectMod = false;
            Engine.UpdateParticals = true;
            Engine.CameraMod = 2;

            // State 13 makes Back return to the challenge detail screen, which restores the
            // preview flags.
            Game.MenuState = 13;
        }
        
        /// <summary>
        /// Shown when every challenge has been completed.
        /// </summary>
        public void CreateAllChallengeCompliteMenu()
        {
            Gui.Reset();
            GUI.Image I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Rectangle.Size = new Vector2(1, 1);
            I.Color = new Color(0, 0, 0, 200);
            Gui.MainElement.Add(I);

            GUI.Button b;
            GUI.Lable l;

            l = new GUI.Lable();
                l.Rectangle.Position = new Vector2(0, 0.3f);
                l.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                l.Text = "Congratulations!!! You completed all the challenges.";
                Gui.MainElement.Add(l);
            
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0, 0.6f);
                b.Rectangle.Size = new Vector2(0.1f, 0.1f);
                b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                b.Text = "Continue";
                // Continue uses Back, and state 11 sends it to the challenge result screen.
                b.ClickLeftEvent +=Back;
                Gui.MainElement.Add(b);

            Game.MenuState = 11;
        }

        /// <summary>
        /// Screen shown when a challenge outside the lite set is chosen. It offers Continue, or
        /// opening the market page for the full game.
        /// </summary>
        public void CreateLiteVersionMenu()
        {
            Gui.Reset();
            GUI.Image I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Rectangle.Size = new Vector2(1, 1);
            I.Color = new Color(0, 0, 0, 200);
            Gui.MainElement.Add(I);

            GUI.Button b;
            GUI.Lable l;

            l = new GUI.Lable();
            l.Rectangle.Position = new Vector2(0, 0.3f);
            l.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            l.Text = "In lite version only 3 challenges available :(";
            Gui.MainElement.Add(l);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.6f);
            b.Rectangle.Size = new Vector2(0.15f, 0.1f);
            b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            b.Text = "Continue";
            // State 12 makes Back go to the main menu.
            b.ClickLeftEvent += Back;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.8f);
            b.Rectangle.Size = new Vector2(0.2f, 0.1f);
            b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            b.Text = "Buy full version";
            // Same intent pattern as the main menu image, with a different market id.
            b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
            {
                Android.Content.Intent marketIntent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                marketIntent.SetData(Android.Net.Uri.Parse("market://details?id=com.rally_campions"));
                Game.Activity2.StartActivity(marketIntent);
            };
            Gui.MainElement.Add(b);

            Game.MenuState = 12;
        }
        
        /// <summary>
        /// Car selection for single races: arrows, Select, Back and Buy, plus a left panel with
        /// money, car cost and the current car's stats.
        /// </summary>
        public void CreateSelectCarMenu()
        {
            Gui.Reset();
            GUI.Button b = new GUI.Button();
            GUI.Image i = new GUI.Image();

            // The left panel covers the full height here, because this screen has no minimap to
            // leave room for.
            i = new GUI.Image();
                i.Texture = Game.Pixel;
                i.Color = new Color(0,0,0,201);
                i.Rectangle.Size = new Vector2(0.25f, 1);
                i.Mover.Moveble = false;
                i.Resizer.Resizeble = false;
                Gui.MainElement.Add(i);

                i = new GUI.Image();
                i.Texture = Game.Pixel;
                i.Color = new Color(0, 0, 0, 100);
                i.Rectangle.Position = new Vector2(0.25f, 0);
                i.Rectangle.Size = new Vector2(0.75f, 0.25f);
                i.Mover.Moveble = false;
                i.Resizer.Resizeble = false;
                Gui.MainElement.Add(i);

            // b is the button created at the top of the method; this first one is the previous-car
            // arrow.
            b.Rectangle.Position = new Vector2(0.3125f, 0.5f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "<<<";
            // Both arrows forward to Game, which changes the selected car.
            b.ClickLeftEvent += Game.CarSelectMinus;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.8125f, 0.5f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = ">>>";
            b.ClickLeftEvent += Game.CarSelectPlus;
            Gui.MainElement.Add(b);

            // Select starts the race directly with the car being shown; Game keeps the button in
            // ButtonSelect.
            Game.ButtonSelect = b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.8125f, 0.04f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Select";
            b.ClickLeftEvent += StartRace;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.3125f, 0.04f);
            b.Rectangle.Size = new Vector2(1/8f, 1/8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Back";
            b.ClickLeftEvent += Game.CarBack;
            Gui.MainElement.Add(b);

            // Game keeps the Buy button in ButtonBuyCar.
            Game.ButtonBuyCar = b = new GUI.Button();
            b.Rectangle.Position = new Vector2(.67f, 0.04f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Buy";
            b.ClickLeftEvent += Game.CarBuy;
            Gui.MainElement.Add(b);

            

            // Invisible container for the info labels, so their positions are relative to the left
            // panel area (0.25 wide, 0.5 tall, starting at y 0.1).
            GUI.GUIElement TextInfo = new GUI.GUIElement();
            TextInfo.Rectangle.Position = new Vector2(0f, 0.1f);
            TextInfo.Rectangle.Size = new Vector2(0.25f, 0.5f);
            Gui.MainElement.Add(TextInfo);

            
            GUI.Lable lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.1f, 0f);
            // The texts are fixed when the screen is built. They describe the car selected at that
            // moment and change only if this method runs again.
            lableInfo.Text = "Money: " + Game.GameState.Money;
            TextInfo.Add(lableInfo);

            lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.11f, 1/10f);
            // Indexed by Game.SelectCar, so the price list must have an entry for every selectable
            // car index.
            lableInfo.Text = "Car cost: " + Engine.Cars.Prizes[Game.SelectCar];
            TextInfo.Add(lableInfo);

            lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.11f, 3 / 10f);
            // Read from Game.Car, so a car must already be loaded before this screen is built.
            lableInfo.Text = "Power: " + Game.Car.Physics.EnginePower + " hp";
            TextInfo.Add(lableInfo);

            lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.11f, 4 / 10f);
            lableInfo.Text = "Mass: " + Game.Car.Physics.M + " kg";
            TextInfo.Add(lableInfo);

            lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.11f, 5 / 10f);
            lableInfo.Text = "Aerodynamics: " + Game.Car.Physics.AirResistance;
            TextInfo.Add(lableInfo);

            lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.11f, 6 / 10f);
            lableInfo.Text = "Downforce: " + Game.Car.Physics.AirDownForce;
            TextInfo.Add(lableInfo);

            lableInfo = new GUI.Lable();
            lableInfo.Rectangle.Position = new Vector2(0.11f, 7 / 10f);
            // Drive codes: 0 is four-wheel (yellow), 1 front-wheel (green), 2 rear-wheel (red).
            // Any other value leaves the label's text and colour unset.
            switch (Game.Car.Physics.Drive)
            {
                case 0:
                    lableInfo.Color = Color.Yellow;
                    lableInfo.Text = "Drive: four-wheel";
                    break;
                case 1:
                    lableInfo.Color = Color.Green;
                    lableInfo.Text = "Drive: front-wheel";
                    break;
                case 2:
                    lableInfo.Color = Color.Red;
                    lableInfo.Text = "Drive: rear-wheel ";
                    break;
            }
            TextInfo.Add(lableInfo);

            // State 2 makes Back return to the map selection screen.
            Game.MenuState = 2;          
        }

        /// <summary>
        /// Map selection for single races. It has arrows, Select and Back, a hint label, and a left
        /// column showing the player's best time and the gold, silver and bronze targets with
        /// prizes for the selected track.
        /// </summary>
        public void CreateSelectMapMenu()
        {
            Gui.Reset();
            GUI.Button b = new GUI.Button();
            GUI.Lable Lblb;
            GUI.Image Img = new GUI.Image();

            Img = new GUI.Image();
                Img.Texture = Game.Pixel;
                Img.Color = new Color(0, 0, 0, 201);
                Img.Rectangle.Size = new Vector2(0.25f, 1);
                Img.Mover.Moveble = false;
                Img.Resizer.Resizeble = false;
                Gui.MainElement.Add(Img);

                Img = new GUI.Image();
                Img.Texture = Game.Pixel;
                Img.Color = new Color(0, 0, 0, 100);
                Img.Rectangle.Position = new Vector2(0.25f, 0);
                Img.Rectangle.Size = new Vector2(0.75f, 0.25f);
                Img.Mover.Moveble = false;
                Img.Resizer.Resizeble = false;
                Gui.MainElement.Add(Img);       

            // b is the button created at the top of the method; this first one is the previous-map
            // arrow.
            b.Rectangle.Position = new Vector2(0.3125f, 0.5f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "<<<";
            b.ClickLeftEvent += Game.MapSelectMinus;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.8125f, 0.5f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = ">>>";
            b.ClickLeftEvent += Game.MapSelectPlus;
            Gui.MainElement.Add(b);

            // Select and Back both forward to Game, which loads the chosen track or returns.
            Game.ButtonSelect = b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.8125f, 0.04f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Select";
            b.ClickLeftEvent += Game.MapSelect;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.3125f, 0.04f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Back";
            b.ClickLeftEvent += Game.MapBack;
            Gui.MainElement.Add(b);

            Lblb = new GUI.Lable();
                Lblb.Rectangle.Position = new Vector2(0.3125f, 1/5f+0.005f);
                Lblb.Text = "Play challange mod to unlock new maps.";
                Gui.MainElement.Add(Lblb);

            // Left column that holds the best time and the target lines stacked below it.
            GUI.GUIElement ge = new GUI.GUIElement();
            ge.Rectangle.Position = new Vector2(0f, 0);
            ge.Rectangle.Size = new Vector2(0.25f, 1);
            Gui.MainElement.Add(ge);
            // MapTimes is searched by its Map field. When there is no entry the time is 0, and 0
            // means "no record" below.
            float cTime = Game.GameState.MapTimes.FirstOrDefault(m => m.Map == Game.SelectTrack).Time;
            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 0f);
            // A positive best time is shown with one decimal; no record shows dashes.
            Lblb.Text = "Current time: " + (cTime >0? cTime.ToString("0.0"):"-----");
            ge.Add(Lblb);

            // Each following label sticks to the last element already in ge, sits 5 pixels below
            // its bottom (AfterEnd, pixel units), and is then added. That builds a vertical chain,
            // which only works because Elements[Count - 1] is read before each Add.
            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.15f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            Lblb.Text = "Track targets: ";
            ge.Add(Lblb); 

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical= ge.Elements[ge.Elements.Count-1];
            Lblb.Text = "Gold: ";
            Lblb.Color = Color.Gold;
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            // Target time for gold on the selected track, from Engine.Tracks.TracksState indexed
            // by Game.SelectTrack.
            Lblb.Text = "    Time:  " + Engine.Tracks.TracksState[Game.SelectTrack].GoldTime;
            // Green when the best time is below the target. With no record cTime is 0, which is
            // below any positive target, so those lines show green too.
            if (cTime < Engine.Tracks.TracksState[Game.SelectTrack].GoldTime)
            {
                Lblb.Color = Color.Green;
            }
            else 
            {
                Lblb.Color = Color.Red;
            }
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            // The prize shows 0 when a recorded time already beats the target, and the full prize
            // otherwise. For example, with a gold target of 60, a best of 55 shows 0, while a best
            // of 65 or no record shows the gold prize.
            Lblb.Text = "    Prize: " +(cTime>0 && cTime<Engine.Tracks.TracksState[Game.SelectTrack].GoldTime?0: Engine.Tracks.TracksState[Game.SelectTrack].GoldPrize);
            if (cTime < Engine.Tracks.TracksState[Game.SelectTrack].GoldTime)
            {
                Lblb.Color = Color.Green;
            }
            else
            {
                Lblb.Color = Color.Red;
            }
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            Lblb.Text = "Silver: ";
            Lblb.Color = Color.Silver;
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            // Silver and bronze repeat the gold pattern with their own time and prize fields.
            Lblb.Text = "    Time:  " + Engine.Tracks.TracksState[Game.SelectTrack].SilverTime;
            if (cTime < Engine.Tracks.TracksState[Game.SelectTrack].SilverTime)
            {
                Lblb.Color = Color.Green;
            }
            else
            {
                Lblb.Color = Color.Red;
            }
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            Lblb.Text = "    Prize: " + (cTime > 0 && cTime < Engine.Tracks.TracksState[Game.SelectTrack].SilverTime ? 0 : Engine.Tracks.TracksState[Game.SelectTrack].SilverPrize);
            if (cTime < Engine.Tracks.TracksState[Game.SelectTrack].SilverTime)
            {
                Lblb.Color = Color.Green;
            }
            else
            {
                Lblb.Color = Color.Red;
            }
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            Lblb.Text = "Bronze: ";
            Lblb.Color = Color.Brown;
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            Lblb.Text = "    Time:  " + Engine.Tracks.TracksState[Game.SelectTrack].BronzeTime;
            if (cTime < Engine.Tracks.TracksState[Game.SelectTrack].BronzeTime)
            {
                Lblb.Color = Color.Green;
            }
            else
            {
                Lblb.Color = Color.Red;
            }
            ge.Add(Lblb);

            Lblb = new GUI.Lable();
            Lblb.Rectangle.Position = new Vector2(0.1f, 5f);
            Lblb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            Lblb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            Lblb.Rectangle.StickVertical = ge.Elements[ge.Elements.Count - 1];
            Lblb.Text = "    Prize: " + (cTime > 0 && cTime < Engine.Tracks.TracksState[Game.SelectTrack].BronzeTime ? 0 : Engine.Tracks.TracksState[Game.SelectTrack].BronzePrize);
            if (cTime < Engine.Tracks.TracksState[Game.SelectTrack].BronzeTime)
            {
                Lblb.Color = Color.Green;
            }
            else
            {
                Lblb.Color = Color.Red;
            }
            ge.Add(Lblb);

            // State 1 makes Back go to the main menu.
            Game.MenuState = 1;
            // Called after the labels exist and the state is set, so Game's track-change handling
            // runs with this screen in place.
            Game.MapSelectChangeTrack();            
        }

        /// <summary>
        /// In-race overlay with semi-transparent Back and Restart buttons, plus a minimap moved to
        /// the top-right corner.
        /// </summary>
        public void CreateRaceMenu()
        {
            Gui.Reset();
            GUI.Button b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.75f, 0.0f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Back";
            b.ClickLeftEvent += Back;
            b.Color = new Color(255, 255, 255, 70);
            // With menu buttons turned off in options, the buttons are still created and added but
            // hidden.
            if(!Engine.Options.DrawMenuButtons)
                b.Visible = false;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.875f, 0.0f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Restart";
            // Restart reruns StartRace, which builds a new RaceManager for the same selection.
            b.ClickLeftEvent += StartRace;
            b.Color = new Color(255,255,255,70);
            if (!Engine.Options.DrawMenuButtons)
                b.Visible = false;
            Gui.MainElement.Add(b);

            

            Engine.DrawMiniMapBackgroung = false;
            Engine.DrawMiniMapPlayersNames = true;
            // 300x300 pixel minimap at the top-right; on a 1280-pixel-wide screen it starts at x =
            // 980.
            Engine.MiniMapRectangle = new Rectangle(Game.GraphicsDevice.Viewport.Width - 300, 0, 300, 300);

            // State 3 makes Back return to the challenge detail screen in challenge mode, or hand
            // control to Game.CarSelectChangeCar otherwise.
            Game.MenuState = 3;
        }
            
        /// <summary>
        /// Results after a challenge race: time, target time, success or failure and any newly
        /// opened map, with buttons for replay, the main menu and the challenge grid.
        /// </summary>
        public void CreateRaceEndChallengeMenu()
        {
            Gui.Reset();
            GUI.Button b;
            GUI.GUIElement E;
            GUI.Image I;
            GUI.Lable L;

            // These buttons navigate directly. State 8 has no Back case, so Back does nothing on
            // this screen.
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0.625f, 0.0f);
                b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Text = "Replay";
                b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
                {
                    CreateReplayMenu();
                };
                Gui.MainElement.Add(b);

                b = new GUI.Button();
                    b.Rectangle.Position = new Vector2(0.75f, 0.0f);
                    b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                    b.Resizer.Resizeble = false;
                    b.Mover.Moveble = false;
                    b.Text = "Main menu";
                    b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
                    {
                        CreateMainMenu();
                    };
                    Gui.MainElement.Add(b);

                b = new GUI.Button();
                    b.Rectangle.Position = new Vector2(0.875f, 0.0f);
                    b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                    b.Resizer.Resizeble = false;
                    b.Mover.Moveble = false;
                    b.Text = "Challenges";
                    b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
                    {
                        CreateChallengeMenu();
                    };
                    Gui.MainElement.Add(b);

            // Centred half-size results box; its children are placed relative to it.
            E = new GUI.GUIElement();
                E.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                E.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                E.Rectangle.Size = new Vector2(1 / 2f, 1 / 2f);
                Gui.MainElement.Add(E);

                I = new GUI.Image();
                I.Texture = Game.Pixel;
                I.Color = new Color(0, 0, 0, 100);
                I.Rectangle.Size = new Vector2(1,1);
                E.Add(I);

                // Thin white rule under the "Results" heading, at 10% of the box height.
                I = new GUI.Image();
                I.Texture = Game.Pixel;
                I.Color = Color.White;
                I.Rectangle.Position = new Vector2(0, 0.1f);
                I.Rectangle.Size = new Vector2(1, 1/100f);
                E.Add(I);

                L = new GUI.Lable();
                    L.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                    L.Text = "Results";
                    E.Add(L);

                L = new GUI.Lable();
                    L.Rectangle.Position = new Vector2(0.1f, 0.1f);
                    // Values come from Game, which fills them in when the race ends.
                    L.Text = "Time:        " + Game.RaceTime;
                    E.Add(L);

                L = new GUI.Lable();
                    L.Rectangle.Position = new Vector2(0.1f, 0.2f);
                    L.Text = "Target time: " + Game.ChallengeTargetTime;
                    E.Add(L);

                L = new GUI.Lable();
                    L.Rectangle.Position = new Vector2(0.1f, 0.3f);
                    if (Game.ChallengeComplite)
                    { L.Text = "Challenge complite"; }
                    else
                    { L.Text = "Challenge failed"; }
                    E.Add(L);

                // The extra red line appears only when Game reports that a map was unlocked by
                // this race.
                if (Game.NewMapOpen)
                {
                    L = new GUI.Lable();
                    L.Rectangle.Position = new Vector2(0.1f, 0.4f);
                    L.Text = "New map open!";
                    L.Color = Color.Red;
                    E.Add(L);
                }


            Game.MenuState = 8;
        }

        /// <summary>
        /// Results after a single race. A heading strip sits over two columns: the left shows this
        /// run and the best saved run, the right shows the track's target times and prizes.
        /// </summary>
        public void CreateRaceEndTimeTrialMenu()
        {
            Gui.Reset();
            GUI.Button b;
            GUI.GUIElement E, EE;
            GUI.Image I;
            GUI.Lable L;

            // As on the challenge results screen, the three top buttons navigate directly, because
            // state 9 has no Back case.
            b = new GUI.Button();
                b.Rectangle.Position = new Vector2(0.625f, 0.0f);
                b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                b.Resizer.Resizeble = false;
                b.Mover.Moveble = false;
                b.Text = "Replay";
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    CreateReplayMenu();
                };
                Gui.MainElement.Add(b);

                b = new GUI.Button();
                    b.Rectangle.Position = new Vector2(0.75f, 0.0f);
                    b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                    b.Resizer.Resizeble = false;
                    b.Mover.Moveble = false;
                    b.Text = "Main menu";
                    b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                    {
                        CreateMainMenu();
                    };
                    Gui.MainElement.Add(b);

                b = new GUI.Button();
                    b.Rectangle.Position = new Vector2(0.875f, 0.0f);
                    b.Rectangle.Size = new Vector2(1 / 8f, 1 / 8f);
                    b.Resizer.Resizeble = false;
                    b.Mover.Moveble = false;
                    b.Text = "Race menu";
                    b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                    {
                        CreateSelectMapMenu();
                    };
                    Gui.MainElement.Add(b);

            E = new GUI.GUIElement();
            E.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            E.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
            E.Rectangle.Size = new Vector2(1 / 2f, 1 / 2f);
            Gui.MainElement.Add(E);

            I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = new Color(0, 0, 0, 100);
            I.Rectangle.Size = new Vector2(1, 1);
            E.Add(I);

            // Heading strip, full width and 10% of the box height, with its underline at 9/10 of
            // the strip.
            EE = new GUI.GUIElement();
            EE.Rectangle.Size = new Vector2(1, 0.1f);
            E.Add(EE);

            I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = Color.White;
            I.Rectangle.Position = new Vector2(0, 9 / 10f);
            I.Rectangle.Size = new Vector2(1, 1 / 10f);
            EE.Add(I);

            L = new GUI.Lable();
            L.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            L.Text = "Results";
            EE.Add(L);

            // Left column, half the box wide, filling the 90% below the heading.
            EE = new GUI.GUIElement();
            EE.Rectangle.Size = new Vector2(1 / 2f, 9 / 10f);
            EE.Rectangle.Position = new Vector2(0, 0.1f);
            E.Add(EE);

            I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = Color.White;
            // Vertical white line at the column's right edge, separating it from the targets
            // column.
            I.Rectangle.Position = new Vector2(99/100F, 0);
            I.Rectangle.Size = new Vector2(1 / 50f, 1);
            EE.Add(I);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.1f);
            L.Text = "Time: " + Game.RaceTime;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.2f);
            String Place = "";
            // Each later test overrides the earlier one, so a place value of 1 shows Bronze, 2
            // Silver and 3 or more Gold. 0 or less leaves the text empty and the colour at its
            // default.
            if (Game.RacePlace > 0)
            { L.Color = Color.Brown; Place = "Bronze"; }
            if (Game.RacePlace > 1)
            { L.Color = Color.Silver; Place = "Silver"; }
            if (Game.RacePlace > 2)
            { L.Color = Color.Gold; Place = "Gold"; }
            L.Text = "Place: " + Place;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.3f);
            // Shows the current money followed by the prize from this race in brackets.
            L.Text = "Money: " + (Game.GameState.Money) + " (+" + Game.Prize + " )";
            EE.Add(L);

            I = new GUI.Image();
            I.Texture = Game.Pixel;
            I.Color = Color.White;
            I.Rectangle.Position = new Vector2(0, 0.45f);
            I.Rectangle.Size = new Vector2(1, 1 / 100f);
            EE.Add(I);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0, 0.5f);
            L.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            L.Text = "Best result";
            EE.Add(L);

            // As in the map menu, this searches MapTimes by its Map field. If more than one entry
            // matches, their labels are drawn at the same spot.
            for (int i = 0; i < Game.GameState.MapTimes.Count; i++)
            {
                if (Game.GameState.MapTimes[i].Map == Game.SelectTrack)
                {
                    L = new GUI.Lable();
                    L.Rectangle.Position = new Vector2(0.1f, 0.6f);
                    L.Text = "Time: " + Game.GameState.MapTimes[i].Time;
                    EE.Add(L);

                    L = new GUI.Lable();
                    L.Rectangle.Position = new Vector2(0.1f, 0.7f);
                    Place = "";
                    if (Game.GameState.MapTimes[i].Place > 0)
                    { L.Color = Color.Brown; Place = "Bronze"; }
                    if (Game.GameState.MapTimes[i].Place > 1)
                    { L.Color = Color.Silver; Place = "Silver"; }
                    if (Game.GameState.MapTimes[i].Place > 2)
                    { L.Color = Color.Gold; Place = "Gold"; }
                    L.Text = "Place: " + Place;
                    EE.Add(L);
                }
            }


            // Right column with the fixed target lines, spaced at 0.1 of the column height.
            EE = new GUI.GUIElement();
            EE.Rectangle.Size = new Vector2(1 / 2f, 9 / 10f);
            EE.Rectangle.Position = new Vector2(1 / 2f, 0.1f);
            E.Add(EE);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0f);
            L.Text = "Track targets: ";
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.1f);
            L.Text = "Gold: ";
            L.Color = Color.Gold;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.2f);
            L.Text = "    Time:  " + Engine.Tracks.TracksState[Game.SelectTrack].GoldTime;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.3f);
            L.Text = "    Prize: " + Engine.Tracks.TracksState[Game.SelectTrack].GoldPrize;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.4f);
            L.Text = "Silver: ";
            L.Color = Color.Silver;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.5f);
            L.Text = "    Time:  " + Engine.Tracks.TracksState[Game.SelectTrack].SilverTime;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.6f);
            L.Text = "    Prize: " + Engine.Tracks.TracksState[Game.SelectTrack].SilverPrize;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.7f);
            L.Color = Color.Brown;
            L.Text = "Bronze: ";
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.8f);
            L.Text = "    Time:  " + Engine.Tracks.TracksState[Game.SelectTrack].BronzeTime;
            EE.Add(L);

            L = new GUI.Lable();
            L.Rectangle.Position = new Vector2(0.1f, 0.9f);
            L.Text = "    Prize: " + Engine.Tracks.TracksState[Game.SelectTrack].BronzePrize;
            EE.Add(L);


            // State 9 has no Back case.
            Game.MenuState = 9;
        }

        /// <summary>
        /// Replay viewer. It has the same car-switching controls as the spectator screen in
        /// challenge mode, camera buttons on the left edge, Back, and a vertical slider for replay
        /// speed.
        /// </summary>
        public void CreateReplayMenu()
        {
            Gui.Reset();
            GUI.Button b;

            // The car-cycling controls here behave like those in CreateSpectateMenu, including the
            // wraparound and the fallback to index 0.
            if (Game.RaceMod == 1)
            {
                b = new GUI.Button();
                GUI.Button player_name = b;
                b.Text = Engine.LookAtCar.State.PlayerName;
                if (Engine.LookAtCar == Game.Car)
                {
                    b.Lable.Color = Color.GreenYellow;
                }
                b.Rectangle.Position = new Vector2(2 / 5f, 0f);
                b.Rectangle.Size = new Vector2(1 / 5f, 1 / 10f);
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    Engine.LookAtCar = Game.Car;
                    player_name.Text = Engine.LookAtCar.State.PlayerName;
                    if (Engine.LookAtCar == Game.Car)
                    {
                        player_name.Lable.Color = Color.GreenYellow;
                    }
                };
                Gui.MainElement.Add(b);

                b = new GUI.Button();
                b.Text = "<<<";
                b.Rectangle.Position = new Vector2(2 / 5f - 0.06f, 0f);
                b.Rectangle.Size = new Vector2(3 / 50f, 1 / 10f);
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    int sel = 0;
                    for (int i = 0; i < Engine.RaceCars.Count; i++)
                    {
                        if (Engine.LookAtCar == Engine.RaceCars[i])
                        { sel = i; break; }
                    }
                    sel--;
                    if (sel < 0)
                    { sel = Engine.RaceCars.Count - 1; }
                    Engine.LookAtCar = Engine.RaceCars[sel];
                    player_name.Text = Engine.LookAtCar.State.PlayerName;
                    if (Engine.LookAtCar == Game.Car)
                    {
                        player_name.Lable.Color = Color.GreenYellow;
                    }
                    else
                        player_name.Lable.Color = Color.White;
                };
                Gui.MainElement.Add(b);

                b = new GUI.Button();
                b.Text = ">>>";
                b.Rectangle.Position = new Vector2(3 / 5f, 0f);
                b.Rectangle.Size = new Vector2(3 / 50f, 1 / 10f);
                b.Mover.Moveble = false;
                b.Resizer.Resizeble = false;
                b.ClickLeftEvent += delegate(GUI.GUIElement _e)
                {
                    int sel = 0;
                    for (int i = 0; i < Engine.RaceCars.Count; i++)
                    {
                        if (Engine.LookAtCar == Engine.RaceCars[i])
                        { sel = i; break; }
                    }
                    sel++;
                    if (sel >= Engine.RaceCars.Count)
                    { sel = 0; }
                    Engine.LookAtCar = Engine.RaceCars[sel];
                    player_name.Text = Engine.LookAtCar.State.PlayerName;
                    if (Engine.LookAtCar == Game.Car)
                    {
                        player_name.Lable.Color = Color.GreenYellow;
                    }
                    else
                        player_name.Lable.Color = Color.White;
                };
                Gui.MainElement.Add(b);
            }

            // Unlike the spectator screen, these camera buttons keep the default X type, so x 0
            // puts them against the left edge, with the same CameraMod order of 3, 4, 5, 0, 1, 2.
            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.4f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 3;
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.5f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 4;
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.6f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 5;
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.7f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 0;
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.8f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 1;
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.9f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                Engine.CameraMod = 2;
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0f);
            b.Rectangle.Size = new Vector2(1 / 20f, 1 / 10f);
            b.Text = "Back";
            b.Mover.Moveble = false;
            b.Resizer.Resizeble = false;
            b.ClickLeftEvent += Back;
            Gui.MainElement.Add(b);

            // Assigned before the slider is added, because the slider's handler writes into this
            // label.
            ReplaySpeedLable = new GUI.Lable();
            ReplaySpeedLable.Rectangle.X.Type = GUI.GUIValueTypes.BeforeEnd;
            ReplaySpeedLable.Rectangle.Y.Type = GUI.GUIValueTypes.BeforeEnd;
            ReplaySpeedLable.Rectangle.Position = new Vector2(1 / 20f, 0);
            Gui.MainElement.Add(ReplaySpeedLable);

            // Right-edge slider, 1/20 wide and full height. Its value is turned into a replay
            // speed by ReplaySpeedChange.
            GUI.ScrollBar SB = new GUI.ScrollBar();
            SB.Rectangle.Position = new Vector2(0.95f, 0);
            SB.Rectangle.Size = new Vector2(0.05f, 1);
            SB.ValueChangeEvent += ReplaySpeedChange;
            SB.Mover.Moveble = false;
            SB.Resizer.Resizeble = false;
            Gui.MainElement.Add(SB);

            // State 10 makes Back reset ReplaySpeed to 1 and return to the results screen matching
            // RaceMod.
            Game.MenuState = 10;
        }

        /// <summary>
        /// One large button shown on first start. Clicking it loads a default car and track so the
        /// graphics options have a scene behind them, then opens those options.
        /// </summary>
        public void CreateFirstLoadMenu()
        {
            Gui.Reset();
            GUI.Button b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.1f, 0.1f);
            b.Rectangle.Size = new Vector2(0.8f, 0.8f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "First load: Please click here and choose Settings";
            // Car 0 and track 0 with sizes 2 and 2 are loaded first, because Game.Track and
            // SetCarToStart need both.
            b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
            {
                Game.Car = Engine.LoadCar(0);
                Engine.LoadTrack(0, 2f, 2f);
                Game.Track = Engine.Track;
                Game.Track.SetCarToStart(Game.Car.Physics, true);
                Engine.LookAtCar = Game.Car;
                Engine.DrawCars = true;
                Engine.UpdateCamera = true;
                Engine.CameraMod = 2;
                Engine.ProjCarSelectMod = false;
                Engine.DrawCarControls = false;
                Engine.DrawCarSpeedTime = false;
                Engine.CameraTrackLook = false;
                Engine.DrawMiniMap = false;
                // This method sets no state of its own. The options screen sets 5, so its Save &
                // Exit saves the options and goes to the main menu.
                CreateOptionsGraphycsMenu();
            };
            Gui.MainElement.Add(b);
        }


        #region ScrollBars
        /// <summary>
        /// Maps the slider value to a speed. The value is inverted and doubled; anything above 1 is
        /// stretched by 10, and the result is clamped to at least 0.1.
        /// </summary>
        void ReplaySpeedChange(GUI.ScrollBar _SB, float _Value)
        {
            // Example traces: slider 0.5 gives 1 (1x); 0.25 gives 1.5, then (0.5 × 10) + 1 = 6x; 0
            // gives 2, then 11x; 1 gives 0, clamped to 0.1x.
            _Value = 1 - _Value;
            _Value *= 2;
            // Below 1x the scale is linear (0 to 1 over half the slider); above it, each slider
            // step counts ten times more. The slow end is fine-grained and the fast end reaches
            // 11x.
            if (_Value > 1)
            {
                _Value = (_Value - 1) * 10 + 1;
            }
            if (_Value < 0.1f)
            {
                _Value = 0.1f;
            }
            Engine.ReplaySpeed = _Value;
            // The label shows the speed as a raw float followed by "x".
            ReplaySpeedLable.Text = _Value + "x";
        }
 
        #endregion


        /// <summary>
        /// Graphics options. Tab buttons rebuild this or the other option screens, and Save &amp;
        /// Exit goes through Back. The left half has three presets; the right half has individual
        /// check boxes chained downward.
        /// </summary>
        public void CreateOptionsGraphycsMenu()
        {
            Gui.Reset();
            GUI.Lable l = new GUI.Lable();
            l.Text = "Graphics";
            l.Rectangle.Position = new Vector2(1 / 10f, 0.01f);
            Gui.MainElement.Add(l);

            // The same tab row appears on all three option screens; each tab simply calls the
            // matching Create method.
            GUI.Button b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.375f, 0.025f);
            b.Rectangle.Size = new Vector2(1/8f, 1/10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Grpahycs";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
            {
                CreateOptionsGraphycsMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.525f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Interface";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsUIMenu();
            };
            Gui.MainElement.Add(b);
            
            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.675f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Controls";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e) 
            {
                CreateOptionsControlsMenu();
            };
            Gui.MainElement.Add(b);

            // With state 5, Back saves Engine.Options and returns to the main menu.
            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.85f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Save & Exit";
            b.ClickLeftEvent += Back;
            Gui.MainElement.Add(b);

            GUI.Image img = new GUI.Image();
            img.Texture = Game.Pixel;
            img.Rectangle.Position = new Vector2(0, 0.15f);
            img.Rectangle.Size = new Vector2(1, 0.01f);
            img.Mover.Moveble = false;
            img.Resizer.Resizeble = false;
            Gui.MainElement.Add(img);

            #region Simple
            // Thin centred vertical line that separates the preset column from the detailed
            // column.
            img = new GUI.Image();
            img.Texture = Game.Pixel;
            img.Rectangle.Position = new Vector2(0, 0.16f);
            img.Rectangle.Size = new Vector2(0.005f, 0.84f);
            img.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            img.Mover.Moveble = false;
            img.Resizer.Resizeble = false;
            Gui.MainElement.Add(img);

            GUI.GUIElement el = new GUI.GUIElement();
            el.Rectangle.Position = new Vector2(0, 0.16f);
            el.Rectangle.Size = new Vector2(0.5f, 0.84f);
            Gui.MainElement.Add(el);

            l = new GUI.Lable();
            l.Text = "Simple";
            l.Rectangle.Position = new Vector2(0, 0.025f);
            l.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            el.Add(l);

            // Each preset writes several options and then rebuilds this screen, so the check boxes
            // on the right show the new values.
            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 3 / 8f);
            b.Rectangle.Size = new Vector2(0.375f, 0.1f);
            b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Height";
            b.ClickLeftEvent += SetHeight;
            el.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 0.5f);
            b.Rectangle.Size = new Vector2(0.375f, 0.1f);
            b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Medium";
            b.ClickLeftEvent += SetMedium;
            el.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0, 5 / 8f);
            b.Rectangle.Size = new Vector2(0.375f, 0.1f);
            b.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Low";
            b.ClickLeftEvent += SetLow;
            el.Add(b);
            #endregion

            el = new GUI.GUIElement();
            el.Rectangle.Position = new Vector2(0.5f, 0.16f);
            el.Rectangle.Size = new Vector2(0.5f, 0.84f);
            Gui.MainElement.Add(el);

            #region Advance
            l = new GUI.Lable();
            l.Text = "Advance";
            l.Rectangle.Position = new Vector2(0, 0.025f);
            l.Rectangle.X.Type = GUI.GUIValueTypes.Center;
            el.Add(l);

            // Horizontal rule stuck 5 pixels below the "Advance" heading; the check boxes below
            // chain from it the same way.
            img = new GUI.Image();
            img.Color = Color.White;
            img.Rectangle.Position = new Vector2(0.05f, 5);
            img.Rectangle.Size = new Vector2(30, 0.003f);
            img.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            img.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            img.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            el.Add(img);

            l = new GUI.Lable();
            l.Text = "  Track quality";
            l.Rectangle.Position = new Vector2(0.1f, 0.1f);
            el.Add(l);

            // Three check boxes stand for the quality levels 1, 2 and 4. Each is checked only when
            // TrackQualityLavel equals its level.
            GUI.CheckBox lc = new GUI.CheckBox();
                lc.Text = "Heiht          ";
                lc.Rectangle.Position = new Vector2(0.2f, 5);
                lc.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                lc.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                // Sticks below whatever element was added last. The rule, the "Track quality"
                // label and each check box in turn become the anchor for the next one.
                lc.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                lc.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                lc.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                lc.Checked = Engine.Options.TrackQualityLavel == 1;
                // The handler rebuilds the whole screen, so the three boxes act as a single
                // choice.
                lc.CheckedChangeEvent += CBTQH;
                lc.Mover.Moveble = false;
                el.Add(lc);

            lc = new GUI.CheckBox();
                lc.Text = "Medium         ";
                lc.Rectangle.Position = new Vector2(0.2f, 5);
                lc.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                lc.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                lc.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                lc.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                lc.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                lc.Checked = Engine.Options.TrackQualityLavel == 2;
                lc.CheckedChangeEvent += CBTQM;
                lc.Mover.Moveble = false;
                el.Add(lc);

            lc = new GUI.CheckBox();
                lc.Text = "Low            ";
                lc.Rectangle.Position = new Vector2(0.2f, 5);
                lc.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                lc.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                lc.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                lc.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                lc.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                lc.Checked = Engine.Options.TrackQualityLavel == 4;
                lc.CheckedChangeEvent += CBTQL;
                lc.Mover.Moveble = false;
                el.Add(lc);

            img = new GUI.Image();
            img.Color = Color.White;
            img.Rectangle.Position = new Vector2(0.05f, 10);
            img.Rectangle.Size = new Vector2(3, 0.003f);
            img.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            img.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            img.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            el.Add(img);
            
            // The master reflections switch sits at x 0.1; its three sub-options are indented to
            // 0.2 and separated by 10-pixel gaps.
            GUI.CheckBox cb = new GUI.CheckBox();
                cb.Text = "Reflections    ";
                cb.Rectangle.Position = new Vector2(0.1f, 5);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.Reflections;
                cb.CheckedChangeEvent += CBR;
                cb.Mover.Moveble = false;
                el.Add(cb);

            // The sub-option boxes use inline handlers that write straight into Engine.Options.
            // None of the presets below change these three values.
            cb = new GUI.CheckBox();
                cb.Text = "On the car      ";
                cb.Rectangle.Position = new Vector2(0.2f, 10);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.ReflectionsCars;
                cb.CheckedChangeEvent += delegate(GUI.CheckBox _CB, bool _Value) 
                {Engine.Options.ReflectionsCars = _Value; };
                cb.Mover.Moveble = false;
                el.Add(cb);


            cb = new GUI.CheckBox();
                cb.Text = "On the water    ";
                cb.Rectangle.Position = new Vector2(0.2f, 5);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.ReflectionsTrack;
                cb.CheckedChangeEvent += delegate(GUI.CheckBox _CB, bool _Value)
                { Engine.Options.ReflectionsTrack = _Value; };
                cb.Mover.Moveble = false;
                el.Add(cb);

            cb = new GUI.CheckBox();
                cb.Text = "More reflections";
                cb.Rectangle.Position = new Vector2(0.2f, 10);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.ReflectionsBigScreen;
                cb.CheckedChangeEvent += delegate(GUI.CheckBox _CB, bool _Value)
                { Engine.Options.ReflectionsBigScreen = _Value; };
                cb.Mover.Moveble = false;
                el.Add(cb);

            img = new GUI.Image();
            img.Color = Color.White;
            img.Rectangle.Position = new Vector2(0.05f, 10);
            img.Rectangle.Size = new Vector2(2, 0.003f);
            img.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            img.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            img.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            el.Add(img);

            // Map texturing, trees and smoke write through CBMT, CBDT and CBDS respectively.
            cb = new GUI.CheckBox();
                cb.Text = "Map texturing  ";
                cb.Rectangle.Position = new Vector2(0.1f, 5);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.MapTexturing;
                cb.CheckedChangeEvent += CBMT;
                cb.Mover.Moveble = false;
                el.Add(cb);

            cb = new GUI.CheckBox();
            cb.Text = "Draw trees     ";
                cb.Rectangle.Position = new Vector2(0.1f, 5);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.MapObjects;
                cb.CheckedChangeEvent += CBDT;
                cb.Mover.Moveble = false;
                el.Add(cb);

            cb = new GUI.CheckBox();
            cb.Text = "Draw smoke     ";
                cb.Rectangle.Position = new Vector2(0.1f, 5);
                cb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
                cb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
                cb.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                cb.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                cb.Checked = Engine.Options.Particals;
                cb.CheckedChangeEvent += CBDS;
                cb.Mover.Moveble = false;
                el.Add(cb);

            #endregion

            // Same state number as the other option screens, so Back always saves and goes to the
            // main menu from here.
            Game.MenuState = 5;
        }

        #region Checkboxes For Graphycs
        void CBR(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.Reflections = _C;
        }

        void CBMT(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.MapTexturing = _C;
        }

        /// <summary>
        /// Checking sets the level. Unchecking leaves it unchanged, and the rebuild then shows this
        /// box checked again, so one level always stays selected.
        /// </summary>
        void CBTQH(GUI.CheckBox _CB, bool _C)
        {
            if (_C)
            { Engine.Options.TrackQualityLavel = 1; }
            // Rebuilding unchecks the other two quality boxes, because their Checked state is
            // recalculated from the new level.
            CreateOptionsGraphycsMenu();
        }

        void CBTQM(GUI.CheckBox _CB, bool _C)
        {
            if (_C)
            { Engine.Options.TrackQualityLavel = 2; }
            CreateOptionsGraphycsMenu();
        }

        void CBTQL(GUI.CheckBox _CB, bool _C)
        {
            if (_C)
            { Engine.Options.TrackQualityLavel = 4; }
            CreateOptionsGraphycsMenu();
        }

        /// <summary>
        /// Writes the wheel-trace option, which all three presets below set to false.
        /// </summary>
        void CBWT(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.DrawWheelsTrace = _C;
        }

        void CBDT(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.MapObjects = _C;
        }

        void CBDS(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.Particals = _C;
        }
        #endregion

        #region SetQuality
        /// <summary>
        /// Low preset: quality level 4, with trees, smoke, wheel traces, texturing and reflections
        /// all off.
        /// </summary>
        void SetLow(GUI.GUIElement _Element)
        {
            Engine.Options.TrackQualityLavel = 4;
            Engine.Options.MapObjects = false;
            Engine.Options.Particals = false;
            Engine.Options.DrawWheelsTrace = false;
            Engine.Options.MapTexturing = false;
            Engine.Options.Reflections = false;
            CreateOptionsGraphycsMenu();
        }

        /// <summary>
        /// Medium preset: level 2, with trees and texturing on, and smoke, wheel traces and
        /// reflections off.
        /// </summary>
        void SetMedium(GUI.GUIElement _Element)
        {
            Engine.Options.TrackQualityLavel = 2;
            Engine.Options.MapObjects = true;
            Engine.Options.Particals = false;
            Engine.Options.DrawWheelsTrace = false;
            Engine.Options.MapTexturing = true;
            Engine.Options.Reflections = false;
            CreateOptionsGraphycsMenu();
        }

        /// <summary>
        /// High preset: level 1, with everything on except wheel traces. The reflection sub-options
        /// are left as they were.
        /// </summary>
        void SetHeight(GUI.GUIElement _Element)
        {
            Engine.Options.TrackQualityLavel = 1;
            Engine.Options.MapObjects = true;
            Engine.Options.Particals = true;
            Engine.Options.DrawWheelsTrace = false;
            Engine.Options.MapTexturing = true;
            Engine.Options.Reflections = true;
            CreateOptionsGraphycsMenu();
        }
        #endregion

        /// <summary>
        /// Interface options: the same tab row and Save &amp; Exit, plus three check boxes for the
        /// minimap, car controls and in-race menu buttons.
        /// </summary>
        public void CreateOptionsUIMenu()
        {
            Gui.Reset();
            GUI.Lable lable = new GUI.Lable();
            lable.Text = "Interface";
            lable.Rectangle.Position = new Vector2(1 / 10f, 0.01f);
            Gui.MainElement.Add(lable);

            GUI.Button b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.375f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Grpahycs";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsGraphycsMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.525f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Interface";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsUIMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.675f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Controls";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsControlsMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.85f, .025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Save & Exit";
            b.ClickLeftEvent += Back;
            Gui.MainElement.Add(b);

            GUI.Image img = new GUI.Image();
            img.Texture = Game.Pixel;
            img.Rectangle.Position = new Vector2(0, 0.15f);
            img.Rectangle.Size = new Vector2(1, 0.01f);
            img.Mover.Moveble = false;
            img.Resizer.Resizeble = false;
            Gui.MainElement.Add(img);

            GUI.GUIElement el = new GUI.GUIElement();
            el.Rectangle.Position = new Vector2(0, 0.16f);
            el.Rectangle.Size = new Vector2(1, 0.84f);
            Gui.MainElement.Add(el);

            GUI.CheckBox cb = new GUI.CheckBox();
            cb.Text = "Draw minimap      ";
            cb.Rectangle.Position = new Vector2(0.1f, 0.1f);
            cb.Checked = Engine.Options.DrawMiniMap;
            cb.CheckedChangeEvent += CBDMM;
            cb.Mover.Moveble = false;
            el.Add(cb);


            cb = new GUI.CheckBox();
            cb.Text = "Draw car controls ";
            cb.Rectangle.Position = new Vector2(0.1f, 0.2f);
            cb.Checked = Engine.Options.DrawCarControls;
            cb.CheckedChangeEvent += CBDCC;
            cb.Mover.Moveble = false;
            el.Add(cb);

            cb = new GUI.CheckBox();
            cb.Text = "Draw menu buttons ";
            cb.Rectangle.Position = new Vector2(0.1f, 0.3f);
            cb.Checked = Engine.Options.DrawMenuButtons;
            // This setting decides whether CreateRaceMenu shows its Back and Restart buttons.
            cb.CheckedChangeEvent += CBDMB;
            cb.Mover.Moveble = false;
            el.Add(cb);

            // Shares state 5 with the other option screens.
            Game.MenuState = 5;
        }

        #region Checkboxes For Interace
        void CBDMM(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.DrawMiniMap = _C;
        }

        /// <summary>
        /// Writes the car-info option.
        /// </summary>
        void CBDCI(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.DrawCarInfo = _C;
        }

        void CBDCC(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.DrawCarControls = _C;
        }

        void CBDMB(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.DrawMenuButtons = _C;
        }
        #endregion

        /// <summary>
        /// Controls options. The left half has the accelerometer switch, two steering sliders and
        /// the WheelScreen panel; the right half has eight control-layout radio buttons.
        /// </summary>
        public void CreateOptionsControlsMenu()
        {
            Gui.Reset();
            GUI.Lable lable = new GUI.Lable();
            lable.Text = "Controls";
            lable.Rectangle.Position = new Vector2(1 / 10f, 0.01f);
            Gui.MainElement.Add(lable);

            GUI.Button b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.375f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Grpahycs";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsGraphycsMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.525f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Interface";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsUIMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.675f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Controls";
            b.ClickLeftEvent += delegate(GUI.GUIElement _e)
            {
                CreateOptionsControlsMenu();
            };
            Gui.MainElement.Add(b);

            b = new GUI.Button();
            b.Rectangle.Position = new Vector2(0.85f, 0.025f);
            b.Rectangle.Size = new Vector2(1 / 8f, 1 / 10f);
            b.Resizer.Resizeble = false;
            b.Mover.Moveble = false;
            b.Text = "Save & Exit";
            b.ClickLeftEvent += Back;
            Gui.MainElement.Add(b);

            GUI.Image img = new GUI.Image();
            img.Texture = Game.Pixel;
            img.Rectangle.Position = new Vector2(0, 0.15f);
            img.Rectangle.Size = new Vector2(1, 0.01f);
            img.Mover.Moveble = false;
            img.Resizer.Resizeble = false;
            Gui.MainElement.Add(img);

            img = new GUI.Image();
            img.Texture = Game.Pixel;
            img.Rectangle.Position = new Vector2(0.5f, 0.15f);
            img.Rectangle.Size = new Vector2(1 / 200f, 0.85f);
            img.Mover.Moveble = false;
            img.Resizer.Resizeble = false;
            Gui.MainElement.Add(img);

            GUI.GUIElement el = new GUI.GUIElement();
            el.Rectangle.Position = new Vector2(0, 0.16f);
            el.Rectangle.Size = new Vector2(0.5f, 0.84f);
            Gui.MainElement.Add(el);

            GUI.CheckBox cb = new GUI.CheckBox();
            cb.Text = "Accelerometer     ";
            cb.Rectangle.Position = new Vector2(0.1f, 0.1f);
            cb.Checked = Engine.Options.Accelerometer;
            cb.CheckedChangeEvent += CBA;
            cb.Mover.Moveble = false;
            el.Add(cb);

            // The label text is replaced right away when the slider handler is first called below.
            lable = new GUI.Lable();
            lable.Text = "Steering wheel order = 2";
            lable.Rectangle.Position = new Vector2(0.1f, 0.2f);
            el.Add(lable);
            // Stored before the first handler call, because SteeringWheelOrderChange writes this
            // label.
            SteeringWheelOrder = lable;

            GUI.ScrollBar sb = new GUI.ScrollBar();
                sb.Rectangle.Position = new Vector2(0.1f, 0.27f);
                sb.Rectangle.Size = new Vector2(0.7f, 0.1f);
                // The slider holds WheelOrder / 5, so its 0 to 1 range stands for 0 to 5; the
                // handler multiplies back. For example, WheelOrder 2 gives 0.4, and the handler
                // turns that back into 2.
                sb.Value = Engine.Options.WheelOrder / 5f;
                sb.ValueChangeEvent += SteeringWheelOrderChange;
                sb.Mover.Moveble = false;
                sb.Resizer.Resizeble = false;
                sb.Horizontal = true;
                // Called once by hand so the label shows the stored value. It also writes
                // WheelOrder back, which is the same number up to float rounding.
                SteeringWheelOrderChange(sb, sb.Value);
                el.Add(sb);

            lable = new GUI.Lable();
            lable.Text = "Multipler = 1";
            lable.Rectangle.Position = new Vector2(0.1f, 0.4f);
            el.Add(lable);
            SteeringWheelMultipler = lable;

            sb = new GUI.ScrollBar();
                sb.Rectangle.Position = new Vector2(0.1f, 0.47f);
                sb.Rectangle.Size = new Vector2(0.7f, 0.1f);
                // Same scheme with a factor of 3: a multiplier of 1.5 is stored in the slider as
                // 0.5.
                sb.Value = Engine.Options.WheelMultipler / 3f;
                sb.ValueChangeEvent += SteeringWheelMultiplerChange;
                sb.Mover.Moveble = false;
                sb.Resizer.Resizeble = false;
                sb.Horizontal = true;
                SteeringWheelMultiplerChange(sb, sb.Value);
                el.Add(sb);

             // Centred panel shifted 0.25 down inside the left column, half its width and a
             // quarter of its height.
             WheelScreen = new GUI.GUIElement();
                WheelScreen.Rectangle.Position = new Vector2(0f, 0.25f);
                WheelScreen.Rectangle.X.Type = GUI.GUIValueTypes.Center;
                WheelScreen.Rectangle.Y.Type = GUI.GUIValueTypes.Center;
                WheelScreen.Rectangle.Size = new Vector2(0.5f, 0.25f);
                el.Add(WheelScreen);

            // Child 0 of WheelScreen is this bare image. Children 1 to 3 are the dot groups built
            // below.
            img = new GUI.Image();
            WheelScreen.Add(img);

            // Builds three groups of 100 dots each, 3x3 pixels and anchored with Y BeforeEnd. The
            // first group is black and the other two red. No dot positions are set in this method.
            for (int j = 0; j < 3; j++)
            {
                GUI.GUIElement e = new GUI.GUIElement();
                WheelScreen.Add(e);
                for (int i = 0; i < 100; i++)
                {
                    Color c = Color.White;
                    if (j == 0) { c = Color.Black; }
                    else { c = Color.Red; }
                    img = new GUI.Image();
                        img.Rectangle.Y.Type = GUI.GUIValueTypes.BeforeEnd;
                        img.Rectangle.Width.Units = GUI.GUIValueUnits.Pixel;
                        img.Rectangle.Height.Units = GUI.GUIValueUnits.Pixel;
                        img.Rectangle.Size = new Vector2(3, 3);
                        img.Color = c;
                        e.Add(img);
                }
            }


            el = new GUI.GUIElement();
            el.Rectangle.Position = new Vector2(0.5f, 0.16f);
            el.Rectangle.Size = new Vector2(0.5f, 0.84f);
            Gui.MainElement.Add(el);

            lable = new GUI.Lable();
            lable.Text = "Control positions";
            lable.Rectangle.Position = new Vector2(0.1f, 0.05f);
            el.Add(lable);

            // First control-layout option. It sticks 8 pixels below the "Control positions" label,
            // and each later option sticks below the previous one.
            GUI.RadioButton rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 8);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas - left, Wheel - right ";
            // Each radio button's handler ignores _v and writes its own layout index (0 to 7) into
            // Engine.Options.ContolMetod.
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 0;
            };
            // Only the option matching the stored index starts checked. Checked is set after the
            // handler is attached, so if setting it raises the event, the same index is written
            // back.
            if (Engine.Options.ContolMetod == 0)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            // Gaps alternate between 5 and 10 pixels, grouping the eight options into pairs:
            // gas/wheel split, gas and wheel on one side, gas/brake split, gas and brake on one
            // side.
            rb.Rectangle.Position = new Vector2(0.11f, 5);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas - right, Wheel - left ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 1;
            };
            if (Engine.Options.ContolMetod == 1)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 10);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas, Wheel - right        ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 2;
            };
            if (Engine.Options.ContolMetod == 2)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 5);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas, Wheel - left         ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 3;
            };
            if (Engine.Options.ContolMetod == 3)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 10);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas - right, Brake - left ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 4;
            };
            if (Engine.Options.ContolMetod == 4)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 5);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas - left, Brake - right ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 5;
            };
            if (Engine.Options.ContolMetod == 5)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 10);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas, Brake - right        ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 6;
            };
            if (Engine.Options.ContolMetod == 6)
            { rb.Checked = true; }
            el.Add(rb);

            rb = new GUI.RadioButton();
            rb.Rectangle.Position = new Vector2(0.11f, 5);
            rb.Rectangle.Y.Type = GUI.GUIValueTypes.AfterEnd;
            rb.Rectangle.Y.Units = GUI.GUIValueUnits.Pixel;
            rb.Rectangle.StickVertical = el.Elements[el.Elements.Count - 1];
            rb.Text = "Gas, Brake - left         ";
            rb.CheckedChangeEvent += delegate(GUI.RadioButton _rb, bool _v)
            {
                Engine.Options.ContolMetod = 7;
            };
            if (Engine.Options.ContolMetod == 7)
            { rb.Checked = true; }
            el.Add(rb);

            // Shares state 5 with the other option screens.
            Game.MenuState = 5;
        }

        #region Checkboxes for Controls
        void CBA(GUI.CheckBox _CB, bool _C)
        {
            Engine.Options.Accelerometer = _C;
        }
        #endregion

        #region ScrollBarsForControls
        /// <summary>
        /// Turns the 0 to 1 slider value into a steering order from 0 to 5, stores it, and shows
        /// the raw float in the label.
        /// </summary>
        void SteeringWheelOrderChange(GUI.ScrollBar _SB, float _Value)
        {
            _Value *= 5;
            Engine.Options.WheelOrder = _Value;
            SteeringWheelOrder.Text = "Steering wheel order = " + _Value;
        }


        /// <summary>
        /// Turns the 0 to 1 slider value into a multiplier from 0 to 3, stores it, and shows it.
        /// </summary>
        void SteeringWheelMultiplerChange(GUI.ScrollBar _SB, float _Value)
        {
            _Value *= 3;
            Engine.Options.WheelMultipler = _Value;
            SteeringWheelMultipler.Text = "Multipler = " + _Value;
        }
        #endregion

        #region Helpful procedure
        /// <summary>
        /// Back to prev menu.
        /// </summary>
        public void Back()
        {
            // Forwards with no element, because the screen to return to depends only on
            // Game.MenuState.
            Back(null);
        }
        /// <summary>
        /// Back to prev menu.
        /// </summary>
        public void Back(GUI.GUIElement _Element)
        {
            // Maps each state to its previous screen. States 0, 8 and 9 have no case, so Back does
            // nothing on the main menu and the two results screens.
            switch (Game.MenuState)
            { 
                // 12 (lite notice) goes to the main menu, and 11 (all challenges complete) goes to
                // the challenge results.
                case 12: { CreateMainMenu(); break; }
                case 11: { CreateRaceEndChallengeMenu(); break; }
                case 10:
                {
                    // Leaving the replay resets the playback speed to normal before showing the
                    // results screen that matches the race mode.
                    Engine.ReplaySpeed = 1f;
                    if (Game.RaceMod == 1)
                      { CreateRaceEndChallengeMenu(); }
                    else
                      { CreateRaceEndTimeTrialMenu(); }  
                    break; 
                }
                case 7: { CreateChallengeMenu(); break; }
                case 6: { CreateMainMenu(); break; }
                // Leaving any option screen saves Engine.Options first.
                case 5: {Engine.Options.Save(); CreateMainMenu(); break; }
                // From a race, challenge mode returns to the challenge detail screen; a single
                // race hands over to Game.CarSelectChangeCar.
                case 3:
                {
                    if (Game.RaceMod == 1)
                    { CreateSelectChallengeMenu(); }
                    else
                        Game.CarSelectChangeCar();
                        break;
                }
                // Leaving the spectator screen returns to the challenge detail screen, which also
                // restores the preview engine flags.
                case 13:
                    {CreateSelectChallengeMenu(); break; }
                case 2: { CreateSelectMapMenu(); break; }
                case 1: { CreateMainMenu(); break; }
            }
        }
        #endregion

        /// <summary>
        /// RaceMod 1 marks challenge mode. StartRace, Back and the spectate and replay screens
        /// check this value.
        /// </summary>
        public void EnterChallengeMod(GUI.GUIElement _Element)
        {
            Game.RaceMod = 1;
            CreateChallengeMenu();
        }

        /// <summary>
        /// RaceMod 2 marks a single race, which goes through map selection and then car selection.
        /// </summary>
        public void EnterSingleRaceMod(GUI.GUIElement _Element)
        {
            Game.RaceMod = 2;
            CreateSelectMapMenu();
        }
           
        /// <summary>
        /// Starts or restarts a race with the current car and track and switches to the in-race
        /// overlay.
        /// </summary>
        public void StartRace(GUI.GUIElement _Element)
        {
            // Game.RaceStart runs first, before the camera target and race manager are set.
            Game.RaceStart();
            Engine.LookAtCar = Game.Car;
            if (Game.RaceMod == 1)
            {
                // Challenge races take their lap count and direction flag from the selected
                // challenge, and a new RaceManager replaces any earlier one.
                Engine.RaceManager = new Car_Engine.RaceManager(Game.Car, Game.Challenges.LChallenges[Game.SelectChallenge].Laps, 
                    Game.Challenges.LChallenges[Game.SelectChallenge].Forward, Engine);
                // Each new manager is subscribed to Game.RaceEnd, so the results screens are
                // reached through Game when the race finishes.
                Engine.RaceManager.RaceEnd += Game.RaceEnd;
                Game.Car.State.PlayerName = Game.Online.PlayerName;
            }
            // Single races take the lap count from the track's state and always pass true for the
            // direction flag.
            if (Game.RaceMod == 2)
            {
                Engine.RaceManager = new Car_Engine.RaceManager(Game.Car, Engine.Tracks.TracksState[Game.SelectTrack].Laps, true, Engine);
                Engine.RaceManager.RaceEnd += Game.RaceEnd;
            }
            // Built after the manager exists, so the overlay's Restart button can call this method
            // again.
            CreateRaceMenu();
        }
        
        /// <summary>
        /// Writes traction control to both the current car's physics and the saved options, so the
        /// running car and the stored setting stay the same.
        /// </summary>
        void TractionControlChange(GUI.CheckBox _cb, bool _chaked)
        {
            Game.Car.Physics.TractionControl = _chaked;
            Engine.Options.TractionControl = _chaked;
        }
    }
}
