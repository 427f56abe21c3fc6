/*
 * Models a checkpoint as a line segment and tests whether another segment crosses it. The
 * constructor stores the endpoints, their midpoint and a unit normal. Collision runs one angle
 * test from each segment's side and reports a crossing only when both pass.
 */
using System;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    public class Checkpoint
    {
        public Vector2 P1, P2;
        public Vector2 Pos;
        public Vector2 Direction;

        public Checkpoint(Vector2 _P1, Vector2 _P2)
        {
            P1 = _P1;
            P2 = _P2;
            Pos = (P1 + P2) / 2;

            // Crossing with the Z axis gives an in-plane perpendicular; for P1=(0,0), P2=(2,0)
            // this yields (0,2), normalized to (0,1).
            Vector3 dir3D = Vector3.Cross(new Vector3(P1 - P2, 0), Vector3.UnitZ);
            Direction = new Vector2(dir3D.X, dir3D.Y);
            Direction.Normalize();
        }

        public bool Collision(Vector2 _P1, Vector2 _P2)
        {
            float sum = _P1.X + _P1.Y + _P2.X + _P2.Y;
            // sum != sum holds only when sum is NaN, which catches NaN coordinates.
            if (sum != sum || _P1 == _P2) return false; //Avoid calculating wrong collisions with an infinitly small line
            Vector2 dir = _P2 - _P1;
            // Each end is pushed out by 0.1 so a touch at an endpoint still counts.
            dir.Normalize();
            dir /= 10;
            _P2 += dir;
            _P1 -= dir;
            Vector2 dir1 = P2 - _P1;
            Vector2 dir2 = P1 - _P1;
            Vector2 dirP = _P2 - _P1;
            dir1.Normalize();
            dir2.Normalize();
            dirP.Normalize();

            float dirEqual = Vector2.Dot(dir1, dirP);
            float dirEqual1 = Vector2.Dot(dir2, dirP);
            float dirEqual2 = Vector2.Dot(dir1, dir2);

            dirEqual = Math.Max(Math.Min(dirEqual, 1), -1);
            dirEqual1 = Math.Max(Math.Min(dirEqual1, 1), -1);
            dirEqual2 = Math.Max(Math.Min(dirEqual2, 1), -1);
            
            float acos = (float)Math.Acos(dirEqual);
            float acos1 = (float)Math.Acos(dirEqual1);
            float acos2 = (float)Math.Acos(dirEqual2);
            
            // Fails when the moving direction lies outside the angle spanned by the rays to P1 and
            // P2, so the checkpoint is not ahead.
            if (acos > acos2 || acos1 > acos2) return false;

            dir1 = _P1 - P1;
            dir2 = _P2 - P1;
            dirP = P2 - P1;
            dir1.Normalize();
            dir2.Normalize();
            dirP.Normalize();

            dirEqual = Vector2.Dot(dir1, dirP);
            dirEqual1 = Vector2.Dot(dir2, dirP);
            dirEqual2 = Vector2.Dot(dir1, dir2);

            //Rounding error correcting, can give values like 1.000001 or -1.000001 which makes the Acos function not work properly
            dirEqual = Math.Max(Math.Min(dirEqual, 1), -1);
            dirEqual1 = Math.Max(Math.Min(dirEqual1, 1), -1);
            dirEqual2 = Math.Max(Math.Min(dirEqual2, 1), -1);
            
            acos = (float)Math.Acos(dirEqual);
            acos1 = (float)Math.Acos(dirEqual1);
            acos2 = (float)Math.Acos(dirEqual2);
            
            // Same test seen from P1; both passing means each segment's ends straddle the other's
            // line.
            if (acos > acos2 || acos1 > acos2) return false;
            
            return true;
        }

    }
}
