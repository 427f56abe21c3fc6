/*
 * Drives car audio from physics values on each call. A looping engine tone follows the engine
 * value in pitch, and a looping skid sound follows the strongest skidding wheel in volume. Short
 * engine pulses come faster as that value rises, and random backfire shots also call into the
 * physics. Timing uses wall-clock ticks. Muting through Enable or a null car only sets volumes to
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace Car_Engine
{
    public class CarSound
    {
        public List<SoundEffectInstance> Sounds = new List<SoundEffectInstance>();
        public SoundEffectInstance CarEngineSound;
        public SoundEffectInstance WheelsSkeedSound;
        public SoundEffectInstance FrameHitSound;

        public SoundEffect EnginSoundEffect;
        public SoundEffect EnginSoundShotEffect;

        private ContentManager Content;
        /// <summary>
        /// Timestamps are DateTime ticks, each 100 ns.
        /// </summary>
        private long LastUpdateTime = DateTime.Now.Ticks;
        private long LastEngineSoundTime = 0;
        public bool Enable = true;
        Random Rnd = new Random();

        public CarSound(ContentManager _Content)
        {
            Content = _Content;
            CarEngineSound = Content.Load<SoundEffect>("Sounds\\engine1").CreateInstance();
            WheelsSkeedSound = Content.Load<SoundEffect>("Sounds\\gravel2").CreateInstance();
            FrameHitSound = Content.Load<SoundEffect>("Sounds\\clank1").CreateInstance();

            EnginSoundEffect = Content.Load<SoundEffect>("Sounds\\engine");
            EnginSoundShotEffect = Content.Load<SoundEffect>("Sounds\\engine_shot");

            // The looping instances start playing at zero volume, so Update only changes their
            // volume and pitch. FrameHitSound is neither looped nor started.
            CarEngineSound.Volume = 0;
            WheelsSkeedSound.Volume = 0;
            FrameHitSound.Volume = 0;
            CarEngineSound.IsLooped = true;
            WheelsSkeedSound.IsLooped = true;
            CarEngineSound.Play();
            WheelsSkeedSound.Play();
        }
        public void Update(Car _Car)
        {
            long currentTime = DateTime.Now.Ticks;
            float rnd = (float)Rnd.NextDouble();
            float rnd2 = (float)Rnd.NextDouble();
            float rnd3 = (float)Rnd.NextDouble();
            if (Enable && _Car != null)
            {
                float gas = Math.Abs(_Car.Physics.egas);
                float taho = Math.Abs(_Car.Physics.egas) - Math.Abs(_Car.Physics.Gas);
                CarEngineSound.Volume = 0.3f;
                // Maps |egas| from 0..1 onto pitch -1..1, so 0.75 gives 0.5.
                CarEngineSound.Pitch = Math.Abs(_Car.Physics.egas) * 2 - 1;
                float skid = 0;
                foreach (Wheel w in _Car.Physics.Elements)
                    if (w.Skid)
                    {
                        // Only skidding wheels count, each weighted by surface speed times
                        // Suspension. The largest sets the volume, capped at 1.
                        skid = Math.Max(skid, w.SurfaceVelocity.Length() * w.Suspension);
                    }
                if (skid > 1) skid = 1;
                WheelsSkeedSound.Volume =  skid;
                // A pulse fires once elapsed ticks / 400000 (40 ms units) exceed 1 - gas. At gas
                // 0.5 pulses come at least 20 ms apart, and near gas 1 they come on every call.
                if ((1 - gas) < (currentTime - LastEngineSoundTime) / 400000.0)
                {
                    EnginSoundEffect.Play(0.1f, gas - 0.7f + rnd * 0.2f, 0);
                    LastEngineSoundTime = currentTime;
                }
                // dTs is in 0.1 s units since the last call. A backfire happens with chance of
                // about dTs * taho, and never when taho is zero or negative.
                float dTs = (float)((currentTime - LastUpdateTime) / 1000000.0);
                if (rnd2 < dTs * taho)
                {
                    EnginSoundShotEffect.Play(0.3f, 0, 0);
                    _Car.Physics.EngineShot();
                }
            }
            else
            {
                CarEngineSound.Volume = 0.0f;
                WheelsSkeedSound.Volume = 0.0f;
                FrameHitSound.Volume = 0.0f;
            }

            // Updated on every call, even while muted, so the first dTs after re-enabling covers
            // only one call.
            LastUpdateTime = currentTime;
        }
    }
}
