using Car_Engine;
using Microsoft.Xna.Framework.Audio;
using XNA_Car_Game;
using Xunit;

public class ContentTests
{
    /// <summary>
    /// Starts the game (LoadContent loads the GUI, engine, sky, sprite and sound assets), then a
    /// single race through the menus' own handlers (track, car model and wheel model), and checks
    /// that the engine and gravel loops play and that more gas raises the engine pitch.
    /// </summary>
    [Fact]
    public void ContentLoadsAndEngineLoopFollowsGas()
    {
        Game1 game = TestGame.Game;
        EngineMain engine = TestGame.Engine;
        TestGame.Do(() =>
        {
            TestGame.Menu("EnterSingleRaceMod", (object)null);
            game.MapSelect(null);
            TestGame.Menu("StartRace", (object)null);
        });
        TestGame.Frames(10);

        CarSound sound = engine.CarSound;
        Assert.Equal(SoundState.Playing, sound.CarEngineSound.State);
        Assert.Equal(SoundState.Playing, sound.WheelsSkeedSound.State);

        float low = 0, high = 0;
        TestGame.Do(() =>
        {
            game.Car.Physics.egas = 0.2f;
            sound.Update(game.Car);
            low = sound.CarEngineSound.Pitch;
            game.Car.Physics.egas = 0.8f;
            sound.Update(game.Car);
            high = sound.CarEngineSound.Pitch;
        });
        Assert.True(high > low);
    }
}
