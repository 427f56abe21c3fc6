using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Car_Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNA_Car_Game;
using Xunit;

public class OnlineTests
{
    static readonly int Port = FreePort();

    /// <summary>
    /// Game1 reads SERVER_URL when it is made, so the setting points at the stand-in's port before
    /// any test makes the shared game.
    /// </summary>
    [ModuleInitializer]
    internal static void PointServerUrl()
    {
        Environment.SetEnvironmentVariable("SERVER_URL", "http://127.0.0.1:" + Port + "/");
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Starts the replay server stand-in (stubs/ReplayServer) by its README command and waits until it listens.
    /// </summary>
    static Process StartServer()
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", "ReplayServer")))
        {
            root = Path.GetDirectoryName(root);
        }
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "run --project " + Path.Combine(root, "stubs", "ReplayServer") + " -- " + Port);
        info.RedirectStandardOutput = true;
        Process p = Process.Start(info);
        string line;
        while ((line = p.StandardOutput.ReadLine()) != null && !line.StartsWith("Replay server on"))
        {
        }
        Assert.NotNull(line);
        return p;
    }

    /// <summary>
    /// Hovers over, presses and releases the button with this text on the current screen.
    /// </summary>
    static void Click(GUI.GUI _Gui, string _Text)
    {
        Point c = _Gui.MainElement.Elements.OfType<GUI.Button>().First(e => e.Text == _Text).Rec.Center;
        foreach (ButtonState left in new[] { ButtonState.Released, ButtonState.Pressed, ButtonState.Released })
        {
            _Gui.Update(new MouseState(c.X, c.Y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }
    }

    [Fact]
    public void ChallengeReplayIsUploadedAndComesBackAsGhostCar()
    {
        Process server = StartServer();
        try
        {
            Game1 game = TestGame.Game;
            GUI.GUI gui = TestGame.Get<GUI.GUI>(game, "Gui");
            EngineMain engine = TestGame.Engine;

            TestGame.Do(() =>
            {
                game.Online.OnlineModEnable = true;
                game.Online.PlayerName = "Tester7";
                game.RaceMod = 1;
                game.NewGame(null);
                game.RunOneFrame();
                Click(gui, "0");
                game.RunOneFrame();
                Click(gui, "Start");
            });

            // The countdown runs on the wall clock. Then the engine steps the car for two seconds,
            // steered a little differently each frame as a player does, and it is carried over
            // every checkpoint in turn.
            Assert.True(SpinWait.SpinUntil(() => { TestGame.Frames(1); return engine.RaceManager.State == 1; }, 20000));
            Car car = game.Car;
            Track track = engine.Track;
            for (int i = 0; engine.RaceManager.State == 1 && i < 300; i++)
            {
                TestGame.Do(() =>
                {
                    if (i >= 100)
                    {
                        Checkpoint cp = track.Checkpoints[car.State.Checkpoint];
                        car.Physics.Position = new Vector3(cp.Pos - cp.Direction, car.Physics.Position.Z);
                        car.Physics.Velocity = new Vector3(cp.Direction * 100, 0);
                    }
                    car.Physics.WheelsAngle = (i % 5) / 10f;
                    Thread.Sleep(20);
                    engine.Update();
                });
            }
            Assert.Equal(8, game.MenuState);

            // Opening the challenge again downloads the replay (within 15 s of the last try) into
            // the preview as a replay car with the uploader's name.
            TestGame.Do(() =>
            {
                game.Online.PlayerName = "Other";
                Click(gui, "Challenges");
                game.RunOneFrame();
                Click(gui, "0");
            });
            Car ghost = null;
            Assert.True(SpinWait.SpinUntil(() =>
            {
                TestGame.Frames(1);
                lock (engine.RaceCars)
                    ghost = engine.RaceCars.FirstOrDefault(c => c.FromReplay);
                return ghost != null;
            }, 30000));
            Assert.Equal("Tester7", ghost.State.PlayerName);
            Assert.Equal(car.State.ReplayStateCount, ghost.State.ReplayStateCount);
        }
        finally
        {
            server.Kill(true);
            server.WaitForExit();
            TestGame.Game.Online.OnlineModEnable = false;
        }
    }

    [Fact]
    public void SavedRaceLoadsBackAndOtherVersionIsRefused()
    {
        CarRaceState saved = new CarRaceState();
        saved.PlayerName = "Tester7";
        saved.RaceTime = 42.5f;
        saved.CarStates = ReplaysPool.GetReplay();
        for (int i = 0; i < 3; i++)
        {
            saved.CarStates[i] = new CarUpdateState { Gas = (byte)(100 + i), Position = new Vector3(i, 2 * i, 3), N = i + 1 };
        }
        saved.ReplayStateCount = 3;
        byte[] data = saved.SaveRace();
        saved.FreeReplay();

        CarRaceState loaded = new CarRaceState();
        loaded.Load(data);
        Assert.Equal("Tester7", loaded.PlayerName);
        Assert.Equal(42.5f, loaded.RaceTime);
        Assert.Equal(3, loaded.ReplayStateCount);
        Assert.Equal(new Vector3(2, 4, 3), loaded.CarStates[2].Position);
        Assert.Equal(102, loaded.CarStates[2].Gas);
        Assert.Equal(3, loaded.CarStates[2].N);
        loaded.FreeReplay();

        // The version "1.2" is stored as UTF-16 after its 4-byte length; byte 8 is its '2'.
        data[8] = (byte)'3';
        CarRaceState other = new CarRaceState();
        other.Load(data);
        Assert.Null(other.CarStates);
        Assert.Equal(-1, other.ReplayStateCount);
        Assert.NotEqual("Tester7", other.PlayerName);
    }
}
