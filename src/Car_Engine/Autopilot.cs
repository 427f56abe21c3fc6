/*
 * Steers a car along a looped chain of cubic Bézier segments. Each AutopilotMovePoint holds the
 * ends, directions and speed of one segment. Update locates the car on the current segment, moves
 * to the next segment after the car passes the end, and writes steering, gas and brake into the
 * car's physics. Edits to a point's fields reshape its curve only after Recovery runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
	public struct AutopilotMovePoint
	{
		/// <summary>
		/// Начальная точка.
		/// </summary>
		public Vector2 Position1;

		/// <summary>
		/// Направление в начале перехода.
		/// </summary>
		public Vector2 Dir1;

		/// <summary>
		/// Конец точки перехода.
		/// </summary>
		public Vector2 Position2;

		/// <summary>
		/// Направление в конце перехода.
		/// </summary>
		public Vector2 Dir2;

		/// <summary>
		/// Скорость прохождения узла.
		/// </summary>
		public float TargetVelocity;

		public BezierCurve2D Bezier;

		/// <summary>
		/// Уменьшение начального вектора напровления в доле длинны от узла.
		/// </summary>
		public float BL1;

		/// <summary>
		/// Уменьшение конечного вектора напровления в доле длинны от узла.
		/// </summary>
		public float BL2;

		float l;

		public AutopilotMovePoint(Vector2 _P1, Vector2 _D1, Vector2 _P2, Vector2 _D2, float _TargetVel)
		{
			Position1 = _P1;
			Dir1 = _D1;


			Position2 = _P2;
			Dir2 = _D2;

			Bezier = new BezierCurve2D();

			TargetVelocity = _TargetVel;

			l = Vector2.Distance(Position1, Position2);

			BL1 = 0.3f;
			BL2 = 0.3f;

			Recovery();
		}

		/// <summary>
		/// Normalizes both directions, clamps TargetVelocity to at least 10 and BL1, BL2 to
		/// 0.01..0.7, then rebuilds Bezier; ends (0,0) and (10,0) with BL 0.3 put each inner
		/// control point 3 units from its end.
		/// </summary>
		public void Recovery()
		{
			l = Vector2.Distance(Position1, Position2);

			Dir1.Normalize();
			Dir2.Normalize();

			if (TargetVelocity < 10.0f)
				TargetVelocity = 10.0f;

			if (BL1 < 0.01f)
				BL1 = 0.01f;
			if (BL1 > 0.7f)
				BL1 = 0.7f;
			if (BL2 < 0.01f)
				BL2 = 0.01f;
			if (BL2 > 0.7f)
				BL2 = 0.7f;

			Bezier = new BezierCurve2D(Position1, Position1 - Dir1 * BL1 * l, Position2 + Dir2 * BL2 * l, Position2);
		}
	}

	public class Autopilot
	{
		public List<AutopilotMovePoint> Points;

		public int CurrentPoint;

		public Autopilot()
		{
			Points = new List<AutopilotMovePoint>();
		}

		public void Update(Car _Car)
		{
			if (Points.Count == 0)
				return;

			var c = Points[CurrentPoint].Bezier;
			float p = c.GetNearPoint(_Car.Physics.Position2D);
			// GetNearPoint searches parameters up to 2, so a value above 1 means the car is past
			// this segment; the index wraps to 0 after the last point.
			if (p > 1.0f)
			{
				CurrentPoint ++;
				if (CurrentPoint >= Points.Count)
					CurrentPoint = 0;
				c = Points[CurrentPoint].Bezier;
				p = c.GetNearPoint(_Car.Physics.Position2D);
			}

			Vector2 v;
			v = new Vector2(_Car.Physics.CarDirection.X, _Car.Physics.CarDirection.Y);
			Vector2 np = Points[CurrentPoint].Bezier.GetPoint(p + 0.1f) -
				_Car.Physics.Position2D;
			np.Normalize();
			v.Normalize();
			// The unsigned angle comes from the acos of the dot product, and the 2D cross product
			// gives its sign; the target is a point 0.1 further along the curve.
			float ang = (float)Math.Acos(Vector2.Dot(np, v)) *
				Math.Sign(-np.X *v.Y + np.Y * v.X);

			float toangle = ang;
			float gas;
			float breaks;

			float tg = Points[CurrentPoint].TargetVelocity;
			// Blends toward the next point's speed by progress clamped to 0..1; the last point
			// keeps its own speed.
			if (CurrentPoint != Points.Count - 1)
				tg = MathHelper.Lerp(
						tg,
						Points[CurrentPoint + 1].TargetVelocity,
						Math.Min(Math.Max(p, 0.0f), 1.0f));
			
			float velocity = _Car.Physics.Velocity.Length();

			if ((velocity > tg))
			{

				// Brake grows with excess speed: 30 against a target of 20 gives 3.
				breaks = (velocity - tg) * 0.3f;
				gas = 0.0f;

			}
			else
			{

				gas = 1.0f;
				breaks = 0.0f;

			}
			// True only for NaN, as from acos of a dot product just over 1 or from a normalized
			// zero-length vector.
			if (toangle != toangle)
				toangle = 0;

			CarControlsCasual.CalcWheelAngle(_Car, ref toangle, ref gas);

			_Car.Physics.WheelsAngle = toangle;
			_Car.Physics.Gas = gas;
			_Car.Physics.Brake = breaks;
		}
	}
}
