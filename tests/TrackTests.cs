/*
 * Checks track and race rules on the shared game: lap counting as a car is driven over checkpoints
 * both ways, time-trial place and prize, medal boundaries, start placement and terrain height.
 * Each test that touches the engine runs inside TestGame.Do, so graphics work stays on the game
 * thread, and loads the track it needs, since the engine is shared by all tests.
 */
using System;
using System.Collections.Generic;
using Car_Engine;
using Microsoft.Xna.Framework;
using XNA_Car_Game;
using Xunit;

public class TrackTests
{
    [Fact]
    public void CarDrivenAcrossEveryCheckpointFinishesLap()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            EngineMain engine = TestGame.Engine;
            engine.LoadTrack(0, 2, 2);
            // One lap forward, then reverse with no laps (0): checkpoint 0, then the last down to 1.
            foreach (int way in new[] { 1, -1 })
            {
                int laps = way == 1 ? 1 : 0;
                engine.RaceCars = new List<Car>();
                Car car = engine.LoadCar(0);
                engine.RaceManager = new RaceManager(car, laps, way == 1, engine);
                bool ended = false;
                engine.RaceManager.RaceEnd += () => ended = true;
                // The countdown ends: the car is set to start and physics runs.
                engine.RaceManager.Update(4.1f);

                Track track = engine.Track;
                int n = track.Checkpoints.Count;
                // With n checkpoints, the forward lap visits n + 1 of them, e.g. for n = 4 the
                // indices 0, 1, 2, 3, 0; the modulo keeps reverse indices in range.
                for (int i = 0; i < n + laps; i++)
                {
                    Assert.False(ended);
                    // Off the ground at 500 m/s, the car crosses the line in the engine's next 2 ms
                    // steps.
                    Checkpoint c = track.Checkpoints[(n + way * i) % n];
                    // Starting 0.5 back along the way of travel, at 500 per second the car reaches
                    // c.Pos after 1 ms.
                    car.Physics.Position = new Vector3(c.Pos - c.Direction * 0.5f * way, track.GetHeigh(c.Pos) + 3);
                    car.Physics.Velocity = new Vector3(c.Direction * 500 * way, 0);
                    // 20000 ticks of 100 ns put the engine's clock 2 ms behind now, so this Update
                    // has 2 ms to simulate.
                    engine.GameTime = DateTime.Now.Ticks - 20000;
                    engine.Update();
                }
                Assert.True(ended);
                // Lap ends one past the lap count: 2 forward, 1 in reverse.
                Assert.Equal(laps + 1, car.State.Lap);
                // Clears the race on the shared engine before the next direction and before later
                // tests.
                engine.RaceManager = null;
                engine.UpdateFromReplay = false;
            }
        });
    }

    [Fact]
    public void TimeTrialFinishPaysPrizeAndPlace()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            TrackState state = TestGame.Engine.Tracks.TracksState[1];
            game.RaceMod = 2;
            game.SelectTrack = 1;
            game.GameState = new GameState();
            game.Car = TestGame.Engine.Cars.GetCar(0);
            // The one recorded time is taken as the finish, as MapTimes[0] below shows; beating
            // silver as a first finish pays both silver and bronze.
            game.Car.State.CheckpointsTimes.Add(state.SilverTime - 1);
            game.RaceEnd();

            Assert.Equal(2, game.RacePlace);
            Assert.Equal(state.SilverPrize + state.BronzePrize, game.Prize);
            Assert.Equal(state.SilverTime - 1, game.GameState.MapTimes[0].Time);
        });
    }

    [Fact]
    public void PlaceAndPrizeAtMedalBoundaries()
    {
        TrackState s = new TrackState { GoldTime = 60, SilverTime = 70, BronzeTime = 90, GoldPrize = 300, SilverPrize = 200, BronzePrize = 100 };
        // A time equal to a medal time does not win it: 60 gets place 2, not 3.
        Assert.Equal(3, s.GetPlace(59.9f));
        Assert.Equal(2, s.GetPlace(60));
        Assert.Equal(1, s.GetPlace(70));
        Assert.Equal(0, s.GetPlace(90));

        // A first finish (old best 0) pays every medal won; a record pays only medals not yet won.
        Assert.Equal(600, s.Prize(59, 0));
        Assert.Equal(0, s.Prize(90, 0));
        // An old best of 80 had already won bronze, so only gold and silver pay: 300 + 200.
        Assert.Equal(500, s.Prize(59, 80));
        // An old best of 60 held silver but not gold, so only the 300 gold prize is new.
        Assert.Equal(300, s.Prize(59.9f, 60));
        Assert.Equal(0, s.Prize(61, 65));
    }

    [Fact]
    public void CarStartsAtRestBeforeFirstCheckpointEitherWay()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            EngineMain engine = TestGame.Engine;
            engine.LoadTrack(2, 2, 2);
            Track track = engine.Track;
            Checkpoint c = track.Checkpoints[0];
            // The one wheel sits 0.5 below the car's origin, which is why the start height checked
            // below is the ground plus 0.5.
            CarPhysics physics = new CarPhysics(new List<Wheel> { new Wheel { Position = new Vector3(1, 1, -0.5f) } });

            // Forward again after reverse shows the start does not depend on the previous call;
            // Velocity is set each time so the zero check proves it is cleared.
            foreach (int way in new[] { 1, -1, 1 })
            {
                physics.Velocity = Vector3.One;
                track.SetCarToStart(physics, way == 1);
                Assert.True(Vector2.Distance(c.Pos - c.Direction * 5 * way, physics.Position2D) < 0.001f);
                Assert.Equal(track.GetHeigh(physics.Position2D) + 0.5f, physics.Position.Z, 3);
                Assert.True(Vector2.Dot(new Vector2(physics.CarDirection.X, physics.CarDirection.Y), c.Direction * way) > 0.999f);
                Assert.Equal(Vector3.Zero, physics.Velocity);
            }
        });
    }

    [Fact]
    public void HeightInterpolatesInsideAndClampsOutsideTheMap()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            EngineMain engine = TestGame.Engine;
            engine.LoadTrack(1, 1, 2);
            Track track = engine.Track;
            // Map pixels 50 and 51 of row 30, and halfway between them.
            float a = track.GetHeigh(new Vector2(100, 60)), b = track.GetHeigh(new Vector2(102, 60));
            Assert.NotEqual(a, b);
            Assert.Equal((a + b) / 2, track.GetHeigh(new Vector2(101, 60)), 3);

            // The last map pixel's coordinate; points past it, like x = -30 below zero, read the
            // border height.
            float edge = (track.Width - 1) * track.MeterInPixel;
            Assert.Equal(track.GetHeigh(new Vector2(0, 60)), track.GetHeigh(new Vector2(-30, 60)));
            Assert.Equal(track.GetHeigh(new Vector2(edge, edge)), track.GetHeigh(new Vector2(edge + 50, edge + 9)));

            // Only the second argument changes, from 1 to 2, and the height at the same point
            // doubles.
            engine.LoadTrack(1, 2, 2);
            Assert.Equal(2 * a, engine.Track.GetHeigh(new Vector2(100, 60)), 3);
        });
    }
}
