// Stand-in for the Android host's views (Android.Views, Android.Widget): layouts that only hold
// their children; the game draws in its own window.
using System.Collections.Generic;

namespace Android.Views
{
    [System.Flags]
    public enum GravityFlags { Center = 0x11, Bottom = 0x50 }

    public class View
    {
        public View(Android.App.Activity context)
        {
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class FrameLayout : View
    {
        public List<View> Children = new List<View>();

        public FrameLayout(Android.App.Activity context) : base(context)
        {
        }

        public void AddView(View child)
        {
            Children.Add(child);
        }
    }

    public class RelativeLayout : View
    {
        public GravityFlags Gravity;

        public RelativeLayout(Android.App.Activity context) : base(context)
        {
        }

        public void SetHorizontalGravity(GravityFlags gravity)
        {
            Gravity |= gravity;
        }

        public void SetVerticalGravity(GravityFlags gravity)
        {
            Gravity |= gravity;
        }
    }
}
