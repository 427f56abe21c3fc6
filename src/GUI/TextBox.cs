// SKELETON (compile only): issue 3 replaces this file.
namespace GUI
{
    public class TextBox : GUIElement
    {
        public string Text = "";
    }
}
