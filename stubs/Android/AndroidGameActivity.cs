// Stand-in for what only MonoGame's Android build has: AndroidGameActivity, Game.Activity, and
// the phone's accelerometer (Microsoft.Devices.Sensors), which reads as a phone held still in
// landscape.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            Game.Activity = this;
        }
    }

    public static class AndroidGameExtensions
    {
        static AndroidGameActivity activity;

        extension(Game)
        {
            public static AndroidGameActivity Activity { get => activity; set => activity = value; }
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        public Vector3 Acceleration;
    }

    public class Accelerometer
    {
        public AccelerometerReading CurrentValue;

        public void Start()
        {
            CurrentValue.Acceleration = new Vector3(1, 0, 0);
        }
    }
}
