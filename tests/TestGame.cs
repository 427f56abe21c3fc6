using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Car_Engine;
using XNA_Car_Game;
using Xunit;

// One display, one sound device and MonoGame's static state are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game for the tests on one thread of its own, the way the program does: MonoGame
/// wants every graphics call on the thread that made the first game. Saves go to a temporary
/// HOME, in its Documents folder (SpecialFolder.Personal), as the launcher makes it. Run the tests under Xvfb with ALSOFT_DRIVERS=null (see the README).
/// </summary>
public static class TestGame
{
    static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
    static Game1 game;

    public static readonly string Home = Directory.CreateTempSubdirectory("car-game-home").FullName;

    static TestGame()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Thread thread = new Thread(() => { foreach (Action a in Queue.GetConsumingEnumerable()) a(); });
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>
    /// The shared game, started (content loaded, first frame run) on first use.
    /// </summary>
    public static Game1 Game
    {
        get
        {
            if (game == null)
            {
                Do(() => { game = new Game1(); game.RunOneFrame(); });
            }
            return game;
        }
    }

    /// <summary>
    /// Runs the action on the game's thread and waits for it; its exception is rethrown here.
    /// </summary>
    public static void Do(Action _Action)
    {
        ExceptionDispatchInfo error = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            Queue.Add(() =>
            {
                try { _Action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            done.Wait();
        }
        error?.Throw();
    }

    /// <summary>
    /// Starts the action on the game's thread without waiting (for a call that runs the game loop).
    /// </summary>
    public static void Post(Action _Action)
    {
        Queue.Add(_Action);
    }

    /// <summary>
    /// Runs the shared game's Update and Draw _Count times.
    /// </summary>
    public static void Frames(int _Count)
    {
        Game1 g = Game;
        Do(() => { for (int i = 0; i < _Count; i++) g.RunOneFrame(); });
    }

    /// <summary>
    /// The shared game's engine.
    /// </summary>
    public static EngineMain Engine
    {
        get { return Get<EngineMain>(Game, "Engine"); }
    }

    /// <summary>
    /// Calls a method of the game's MenuOptions (internal to the game) by name, on the game's
    /// thread, e.g. Menu("StartRace", (object)null) as its button does.
    /// </summary>
    public static void Menu(string _Method, params object[] _Args)
    {
        object menu = Get<object>(Game, "MenuOptions");
        menu.GetType().GetMethod(_Method).Invoke(menu, _Args);
    }

    /// <summary>
    /// Reads a field the game keeps private, e.g. Get&lt;GUI.GUI&gt;(game, "Gui").
    /// </summary>
    public static T Get<T>(object _Object, string _Field)
    {
        for (Type t = _Object.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_Field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                return (T)f.GetValue(_Object);
            }
        }
        throw new MissingFieldException(_Object.GetType().Name, _Field);
    }
}
