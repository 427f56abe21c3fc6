using System;
using System.Collections.Generic;
using Car_Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using XNA_Car_Game;
using Xunit;

public class CarTests
{
    // The engine's physics step.
    const float Dt = 0.002f;

    /// <summary>
    /// Track 0 loaded at height scale 0, as EngineMain.LoadTrack takes it: flat ground at 0.
    /// </summary>
    static Track FlatTrack()
    {
        EngineMain engine = TestGame.Engine;
        TestGame.Do(() => engine.LoadTrack(0, 0, 2));
        return engine.Track;
    }

    /// <summary>
    /// Car _N from Cars.GetCar, at rest on the flat track for 2 s.
    /// </summary>
    static Car SettledCar(int _N, Track _Track)
    {
        Game1 game = TestGame.Game;
        Car car = null;
        TestGame.Do(() => car = TestGame.Engine.Cars.GetCar(_N));
        car.Physics.Position = new Vector3(0, 0, 1);
        car.Physics.VelocityZero();
        car.Physics.AfterPhysicsUpdate();
        Run(car, _Track, 2);
        return car;
    }

    static void Run(Car _Car, Track _Track, float _Seconds)
    {
        for (int i = 0; i < _Seconds / Dt; i++)
            _Car.Update(_Track, Dt, Vector3.Zero);
    }

    [Fact]
    public void CarAtRestSettlesOnItsWheels()
    {
        Track track = FlatTrack();
        for (int n = 0; n < 4; n++)
        {
            Car car = SettledCar(n, track);
            Run(car, track, 1);

            Assert.True(car.Physics.Velocity.Length() < 0.01f);
            Assert.True(car.Physics.CarUpVector.Z > 0.999f);
            foreach (Wheel w in car.Physics.Wheels)
            {
                Assert.False(w.Fly);
                Assert.InRange(w.Suspension, 0.02f, 0.2f);
            }
        }
    }

    /// <summary>
    /// Full gas for 5 s, then full brake, then full reverse; the dearer cars are faster.
    /// </summary>
    [Fact]
    public void GasSpeedsUpForwardAndBrakeStops()
    {
        Track track = FlatTrack();
        float lastSpeed = 0;
        for (int n = 0; n < 4; n++)
        {
            Car car = SettledCar(n, track);
            car.Physics.Gas = 1;
            Run(car, track, 5);

            float speed = Vector3.Dot(car.Physics.Velocity, car.Physics.CarDirection);
            Assert.True(speed > 15 && speed > lastSpeed);
            Assert.True(Math.Abs(car.Physics.Position.Y) < 0.5f);
            // The driven wheels turn with the road.
            Assert.True(car.Physics.DriveWheels[0].Spin * car.Physics.DriveWheels[0].R > speed * 0.9f);
            lastSpeed = speed;

            // Setting gas releases the brake, so gas goes first.
            car.Physics.Gas = 0;
            car.Physics.Brake = 1;
            Run(car, track, 5);
            Assert.True(car.Physics.Velocity.Length() < 0.05f);
            Assert.Equal(0, car.Physics.Wheels[0].Spin);

            car.Physics.Gas = -1;
            Run(car, track, 2);
            Assert.True(Vector3.Dot(car.Physics.Velocity, car.Physics.CarDirection) < -1);
        }
    }

    /// <summary>
    /// A finger on the brake zone, then on the gas zone while the car slides and turns the way
    /// the assist steers, so that it raises gas past 1: the brake is released.
    /// </summary>
    [Fact]
    public void TouchOnGasReleasesBrake()
    {
        Game1 game = TestGame.Game;
        Car car = SettledCar(1, FlatTrack());
        CarControls controls = game.Controls;
        TestGame.Do(() =>
        {
            controls.UpdateRectanges();
            car.Physics.Velocity = new Vector3(10, 2, 0);
            car.Physics.AngleVelocity = new Vector3(0, 0, 1);
            foreach (Rectangle zone in new[] { controls.BrakeAnalogRec, controls.GasAnalogRec })
            {
                TouchLocation touch = new TouchLocation(1, TouchLocationState.Moved, new Vector2(zone.Center.X, zone.Center.Y));
                controls.Update(car, new TouchCollection(new[] { touch }));
            }
        });
        Assert.True(car.Physics.Gas > 0.9f);
        Assert.Equal(0, car.Physics.Brake);
    }

    [Fact]
    public void SteeredWheelsTurnTheCar()
    {
        Track track = FlatTrack();
        Car car = SettledCar(2, track);
        car.Physics.Gas = 1;
        while (car.Physics.Velocity.Length() < 10)
            Run(car, track, 0.1f);

        // A positive angle turns the wheels toward +Y, to the left.
        car.Physics.Gas = 0.2f;
        car.Physics.WheelsAngle = 0.3f;
        float heading = car.Physics.CarRotationZ;
        Run(car, track, 1);

        Assert.True(car.Physics.CarRotationZ - heading > 0.3f);
        Assert.True(car.Physics.CarUpVector.Z > 0.99f);
    }

    [Fact]
    public void WheelDataRoundTripsThroughCarSave()
    {
        Car car = SettledCar(1, FlatTrack());
        byte[] data = car.Save();
        Car loaded = new Car(null, null, data, 1);

        Assert.Equal(car.Physics.Elements.Count, loaded.Physics.Elements.Count);
        Assert.Equal(data, loaded.Save());
        Assert.Equal(2, loaded.Physics.Drive);
        Assert.Equal(2, loaded.Physics.SteeringWheels.Count);

        // Load on a car made before also sets the car's parameters.
        Car other = new Car(null, null);
        other.Load(data);
        Assert.Equal(2, other.Physics.Drive);
        Assert.Equal(2, other.Physics.SteeringWheels.Count);

        // Steering moved from the front wheels to the rear ones: the count stays, the list follows.
        foreach (Wheel w in other.Physics.Wheels)
            w.Steering = w.Position.X < 0;
        other.Physics.UpdateCarParams();
        Assert.Equal(2, other.Physics.SteeringWheels.Count);
        Assert.All(other.Physics.SteeringWheels, w => Assert.True(w.Position.X < 0));
    }
}
