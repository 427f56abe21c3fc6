using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using XNA_Car_Game;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Starts the program as Android does (the launcher activity's OnCreate runs the game), waits
    /// for its first screen, reads the buttons on it and exits.
    /// </summary>
    static string[] Launch()
    {
        PropertyInfo instance = typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static);
        object before = instance.GetValue(null);
        Exception error = null;
        TestGame.Post(() => { try { Android.App.Activity.Main(); } catch (Exception e) { error = e; } });

        Game1 game = null;
        // LoadContent builds the first screen and ends by turning ControlsMouse off.
        Assert.True(SpinWait.SpinUntil(() => error != null || (game = instance.GetValue(null) as Game1) != null && game != before && !game.ControlsMouse, 60000));
        Assert.Null(error);
        GUI.GUI gui = TestGame.Get<GUI.GUI>(game, "Gui");
        string[] buttons = gui.MainElement.Elements.OfType<GUI.Button>().Select(b => b.Text).ToArray();

        game.Exit();
        // Waits for the game loop to end.
        TestGame.Do(() => { });
        return buttons;
    }

    [Fact]
    public void StartShowsFirstRunScreenThenMainMenu()
    {
        string home = TestGame.Home;
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("car-game-start").FullName);
        try
        {
            Assert.Equal(new[] { "First load: Please click here and choose Settings" }, Launch());

            new Car_Engine.Options().Save();
            Assert.Equal(new[] { "Challenge", "Single race", "Options", "Exit" }, Launch());
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }
}
