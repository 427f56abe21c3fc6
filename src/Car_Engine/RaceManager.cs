/*
 * Runs a race for one car on the engine's current track. The constructor sets the engine flags
 * with physics off, gives the car a fresh CarRaceState whose lap event calls NewLap, and places
 * the car at the start. Update counts StartTime up from -4. Once it passes 0, the state goes from
 * 0 to 1, the car is reset to the start, physics turns on, and RaceStart fires. When the car's Lap
 * exceeds Laps, NewLap sets state 2, switches car and engine to replay playback with camera mode
 * 2, and raises RaceEnd.
 */
using Microsoft.Xna.Framework;


namespace Car_Engine
{
    public class RaceManager
    {
        public EngineMain Engine;
        public Car Car;
        public Track Track;
        public int Laps;

        public delegate void RaceEvent();
        public event RaceEvent RaceStart;

        public event RaceEvent RaceEnd;

        public bool TrackForward = true;

        public bool InRace = false;

        /// <summary>
        /// 0 is the countdown, 1 is racing and 2 is finished; StartTime stops advancing at 2.
        /// </summary>
        public int State = 0;
        /// <summary>
        /// Countdown length in seconds. With _Dt 0.5, StartTime reaches exactly 0 after eight
        /// updates and passes it on the ninth.
        /// </summary>
        public float StartTime = -4.0f;

        public RaceManager(Car _Car, int _Laps, bool _TrackForward, EngineMain _Engine)
        {
            Engine = _Engine;

            Car = _Car;
            Track = _Engine.Track;
            Laps = _Laps;
            TrackForward = _TrackForward;

            Engine.UpdatePhysics = false;
            Engine.UpdateParticals = true;
            Engine.UpdateRaceManager = true;
            Engine.UpdateCamera = true;
            Engine.UpdateFromReplay = false;
            Engine.CameraMod = 0;
            Engine.ProjCarSelectMod = false;
            Engine.DrawCarControls = true;
            Engine.DrawCarSpeedTime = true;
            Engine.DrawMiniMap = true;
            Engine.CameraTrackLook = false;

            Car.State = new CarRaceState();
            Car.State.LapEvent += NewLap;
            Car.State.TrackForward = TrackForward;
            // Zero laps marks the car state as having no laps.
            if (_Laps == 0)
                Car.State.NoLaps = true;
            Track.SetCarToStart(Car.Physics, TrackForward);

            Car.Physics.egas = 0.0f;

        }

        public void Update(float _Dt)
        {

            if (State != 2)
                StartTime += _Dt;

            if (State == 0 && StartTime > 0)
            {
                State = 1;
                Track.SetCarToStart(Car.Physics, TrackForward);
                Engine.UpdatePhysics = true;
                if (RaceStart != null)
                    RaceStart();
            }
        }

        public void NewLap()
        {
            if (Car.State.Lap > Laps)
            {
                InRace = false;

                State = 2;
                Engine.UpdateFromReplay = true;
                Car.FromReplay = true;
                Engine.CameraMod = 2;

                if (RaceEnd != null)
                    RaceEnd();
            }
        }
    }
}
