using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNA_Car_Game;
using Xunit;

public class GUITests
{
    /// <summary>
    /// Hovers over the element's centre, then presses and releases there, as the menus' GUI takes
    /// the pointer each frame.
    /// </summary>
    static void Click(GUI.GUI _Gui, GUI.GUIElement _Element)
    {
        Point p = _Element.Rec.Center;
        Pointer(_Gui, p, ButtonState.Released);
        Pointer(_Gui, p, ButtonState.Pressed);
        Pointer(_Gui, p, ButtonState.Released);
    }

    static void Pointer(GUI.GUI _Gui, Point _Point, ButtonState _Left)
    {
        _Gui.Update(new MouseState(_Point.X, _Point.Y, 0, _Left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
    }

    [Fact]
    public void NicknameBoxTakesTextFromOnScreenKeyboard()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            GUI.GUI gui = TestGame.Get<GUI.GUI>(game, "Gui");
            game.Online.PlayerName = "";
            TestGame.Menu("CreateChallengeMenu");
            GUI.TextBox box = gui.CreateElementsList().OfType<GUI.TextBox>().Single();

            Click(gui, box);
            GUI.Kayboard kayboard = gui.MainElement.Elements.OfType<GUI.Kayboard>().Single();
            foreach (string kay in new[] { "R", "A", "X", "<--", "Y", "Enter" })
                Click(gui, kayboard.Elements.OfType<GUI.Button>().First(b => b.Text == kay));

            Assert.Equal("RAY", game.Online.PlayerName);
            Assert.Equal("RAY", box.Text);
            Assert.DoesNotContain(kayboard, gui.MainElement.Elements);
        });
    }

    [Fact]
    public void DraggingSteeringSliderSetsWheelOrderAndLabel()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            GUI.GUI gui = TestGame.Get<GUI.GUI>(game, "Gui");
            TestGame.Menu("CreateOptionsControlsMenu");
            Car_Engine.Options options = TestGame.Engine.Options;
            GUI.ScrollBar bar = gui.CreateElementsList().OfType<GUI.ScrollBar>().First();
            GUI.Lable lable = TestGame.Get<GUI.Lable>(TestGame.Get<object>(game, "MenuOptions"), "SteeringWheelOrder");
            Rectangle r = bar.Rec;

            // Pressed at the centre, dragged past the thumb's reach at each end.
            Pointer(gui, r.Center, ButtonState.Released);
            Pointer(gui, r.Center, ButtonState.Pressed);
            Assert.Equal(0.5f, bar.Value, 0.01f);
            Pointer(gui, new Point(r.Right - 1, r.Center.Y), ButtonState.Pressed);
            Assert.Equal(5f, options.WheelOrder);
            Assert.Equal("Steering wheel order = 5", lable.Text);
            Pointer(gui, new Point(r.Left, r.Center.Y), ButtonState.Pressed);
            Assert.Equal(0f, options.WheelOrder);
            Assert.Equal("Steering wheel order = 0", lable.Text);

            // Moving over the bar with the button up changes nothing.
            Pointer(gui, r.Center, ButtonState.Released);
            Pointer(gui, new Point(r.Right - 1, r.Center.Y), ButtonState.Released);
            Assert.Equal(0f, options.WheelOrder);
        });
    }

    /// <summary>
    /// A form filled before it is added to the GUI, as a menu can build one: each element is
    /// found by its id, a label takes null text, and an element made a root of its own is no
    /// longer measured against its old parent.
    /// </summary>
    [Fact]
    public void TreeBuiltBeforeAddingIsFoundByIds()
    {
        Game1 game = TestGame.Game;
        TestGame.Do(() =>
        {
            GUI.GUI gui = TestGame.Get<GUI.GUI>(game, "Gui");
            GUI.GUIElement form = new GUI.GUIElement(), first = new GUI.GUIElement(), last = new GUI.GUIElement();
            GUI.Lable lable = new GUI.Lable { Text = "Laps" };
            form.Add(first);
            form.Add(last);
            last.Add(lable);
            gui.MainElement.Add(form);

            foreach (GUI.GUIElement e in new[] { form, first, last, lable })
                Assert.Same(e, gui.FindElement(e.IDFull));

            Assert.True(lable.Rec.Width > 0);
            lable.Text = null;
            Assert.Equal(0, lable.Rec.Width);

            last.SetElement(0, 0, new GUI.GUI_ID(), null, gui);
            last.Rectangle.Size = new Vector2(0.5f, 0.5f);
            Assert.Equal(0, last.Rec.Width);
        });
    }

    /// <summary>
    /// Parent at 100 with size 800, element size 100: Percent values are fractions of the parent
    /// size, Pixel values are pixels, each measured from the anchor its type names.
    /// </summary>
    [Fact]
    public void GUIValuePlacesAndSizesByTypeAndUnits()
    {
        GUI.GUIValueTypes[] types = { GUI.GUIValueTypes.BeforeStart, GUI.GUIValueTypes.AfterStart, GUI.GUIValueTypes.BeforeCenter, GUI.GUIValueTypes.Center, GUI.GUIValueTypes.AfterCenter, GUI.GUIValueTypes.BeforeEnd, GUI.GUIValueTypes.AfterEnd };
        GUI.GUIValue percent = new GUI.GUIValue(0.25f);
        GUI.GUIValue pixel = new GUI.GUIValue(20) { Units = GUI.GUIValueUnits.Pixel };

        Assert.Equal(new[] { -200, 300, 250, 650, 650, 600, 1100 }, types.Select(t => { percent.Type = t; return percent.CalcValuePos(100, 800, 100); }));
        Assert.Equal(new[] { -20, 120, 430, 470, 470, 780, 920 }, types.Select(t => { pixel.Type = t; return pixel.CalcValuePos(100, 800, 100); }));

        Assert.Equal(GUI.GUIValueUnits.Percent, new GUI.GUIValue(1).Units);
        Assert.Equal(200, percent.CalcValueSize(800));
        Assert.Equal(33, new GUI.GUIValue(1 / 3f).CalcValueSize(100));
        Assert.Equal(20, pixel.CalcValueSize(800));
    }
}
