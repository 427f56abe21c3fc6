using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI
{
	/// <summary>
	/// Clickable box that shows a line of text on the TextBox sprite. It takes no typing itself:
	/// the owner opens an input (the on-screen Kayboard) from ClickLeftEvent and writes the result
	/// back to Text.
	/// </summary>
	public class TextBox : GUIElement
	{
		public string Text { get { return Lable.Text; } set { Lable.Text = value; } }

		private Lable Lable;

		public TextBox()
		{
			// Physical on its own, so the box takes clicks even inside a disabled element.
			Physical = true;
			Lable = new Lable();
			Lable.Text = "";
			Lable.Color = Color.Black;
			Lable.Rectangle.Position = new Vector2(0.03f, 0);
			Lable.Rectangle.Y.Type = GUIValueTypes.Center;

			SelectEvent += UpdatedThis;
			UnSelectEvent += UpdatedThis;
			PressedLeftEvent += UpdatedThis;
			ReleasedLeftEvent += UpdatedThis;
			MouseOnEvent += UpdatedThis;
			MouseOffEvent += UpdatedThis;

			Elements.Add(Lable);
		}

		protected override void DrawV(SpriteBatch _SpriteBatch)
		{
			FrameRander.DrawFrame(Rec, new Rectangle(0, 0, GUI.Style.TextBox.Width, GUI.Style.TextBox.Height), GUI.Style.TextBox, _SpriteBatch);
		}
	}
}
