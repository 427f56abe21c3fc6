/*
 * Simulates short-lived particles. Update adds _Dt to each particle's age, moves it by its
 * velocity, slows it, and removes those older than LiveTime. Removals go into a queue and run
 * after the loop, because a LinkedList cannot be changed while foreach is enumerating it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    public class Particals
    {
        public LinkedList<Partical> ParticalsList = new LinkedList<Partical>();

        public class Partical
        {
            public Vector3 Position;
            public Vector3 Velocity;

            public float Time;
            public float LiveTime = 0.3f;

            public Partical(Vector3 _Position, Vector3 _Velocity)
            {
                Position = _Position;
                Velocity = _Velocity;
                Time = 0;
            }
        }

        public void AddPartical(Partical _Partical)
        {
            ParticalsList.AddLast(_Partical);
        }
        public void Update(float _Dt)
        {
            Queue<Partical> Delete = new Queue<Partical>();

            foreach (Partical P in ParticalsList)
            {
                P.Time += _Dt;
                P.Position += (P.Velocity) * (_Dt);

                // Drag is the per-component cube of velocity, which keeps each component's sign.
                // Example: a component of 10 with _Dt 0.02 loses 1000 × 0.02 × 0.03 = 0.6 and
                // becomes 9.4.
                P.Velocity -= P.Velocity * P.Velocity * P.Velocity * _Dt * 0.03f;

                if (P.Time > P.LiveTime)
                {
                    Delete.Enqueue(P);
                }
            }
            while (Delete.Count != 0)
                ParticalsList.Remove(Delete.Dequeue());
        }

    }
}
