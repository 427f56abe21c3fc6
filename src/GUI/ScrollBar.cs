// SKELETON (compile only): issue 3 replaces this file.
namespace GUI
{
    public delegate void ScrollBarValueChange(ScrollBar _ScrollBar, float _Value);

    public class ScrollBar : GUIElement
    {
        public float Value;
        public bool Horizontal;
        public event ScrollBarValueChange ValueChangeEvent;
    }
}
