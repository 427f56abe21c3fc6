/*
 * A cubic Bézier curve in the plane that evaluates points by parameter, finds the parameter
 * nearest a position by sampling, and draws itself as ten line segments through a BasicEffect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Car_Engine
{
	/// <summary>
	/// Двумерная кривая Безье.
	/// </summary>
	public struct BezierCurve2D
	{
		// Точки.
		Vector2 P1;
		Vector2 P2;
		Vector2 P3;
		Vector2 P4;

		public BezierCurve2D(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4)
		{
			P1 = _P1;
			P2 = _P2;
			P3 = _P3;
			P4 = _P4;
		}

		/// <summary>
		/// Bernstein form of the cubic: parameter 0 returns P1 and 1 returns P4, while P2 and P3
		/// only pull the curve; values outside 0..1 extrapolate.
		/// </summary>
		public static Vector2 GetPoint(float _K, Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4)
		{
			return 
				(1 - _K) * (1 - _K) * (1 - _K) * _P1 +
				3 * _K * (1 - _K) * (1 - _K) * _P2 +
				3 * _K * _K * (1 - _K) * _P3 +
				_K * _K * _K * _P4;
		}

		public Vector2 GetPoint(float _K)
		{
			return
				(1 - _K) * (1 - _K) * (1 - _K) * P1 +
				3 * _K * (1 - _K) * (1 - _K) * P2 +
				3 * _K * _K * (1 - _K) * P3 +
				_K * _K * _K * P4;
		}

		/// <summary>
		/// Brute-force search over about 300 samples from -1 to 2 in steps of 0.01; it returns the
		/// parameter, not the distance, and the result lies outside 0..1 when the position is
		/// beyond an end.
		/// </summary>
		public float GetNearPoint(Vector2 _Pos)
		{
			float minDist = float.MaxValue;
			float k = 0;
			for (float i = -1.0f; i < 2.0f; i += 0.01f)
			{
				float d = Vector2.Distance(GetPoint(i), _Pos);
				if (d < minDist)
				{
					minDist = d;
					k = i;
				}
			}
			return k;
		}

		/// <summary>
		/// Отрисовывает кривую Безье.
		/// </summary>
		public void Draw(GraphicsDevice _GraphicsDevice, BasicEffect _Effect, Matrix _View, Matrix _Proj, float _H)
		{
			// Twenty vertices form ten pairs for a LineList; pair i joins parameters i/10 and
			// (i+1)/10, drawn at height _H as Z.
			VertexPositionColor[] v = new VertexPositionColor[20];
			for (int i = 0; i < v.Length / 2; i++)
			{
				float d1, d2;
				d1 = i * 1.0f / (v.Length / 2);
				d2 = (i + 1) * 1.0f / (v.Length / 2);

				v[i * 2] = new VertexPositionColor(new Vector3(GetPoint(d1), _H), Color.Red);
				v[i * 2 + 1] = new VertexPositionColor(new Vector3(GetPoint(d2), _H), Color.Red);

			}

			_Effect.World = Matrix.Identity;
			_Effect.View = _View;
			_Effect.Projection = _Proj;

			_Effect.CurrentTechnique.Passes[0].Apply();

			

			_GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, v, 0, v.Length / 2);
		}

		/// <summary>
		/// Отрисовывает кривую Безье.
		/// </summary>
		public void Draw(GraphicsDevice _GraphicsDevice, BasicEffect _Effect, Matrix _View, Matrix _Proj, float _H1, float _H2, Color _Color)
		{
			VertexPositionColor[] v = new VertexPositionColor[20];
			for (int i = 0; i < v.Length / 2; i++)
			{
				float d1, d2;
				d1 = i * 1.0f / (v.Length / 2);
				d2 = (i + 1) * 1.0f / (v.Length / 2);

				// Height runs linearly from _H1 at the start of the curve to _H2 at its end.
				v[i * 2] = new VertexPositionColor(new Vector3(GetPoint(d1), MathHelper.Lerp(_H1, _H2, d1)), Color.Red);
				v[i * 2 + 1] = new VertexPositionColor(new Vector3(GetPoint(d2), MathHelper.Lerp(_H1, _H2, d2)), Color.Red);

			}

			_Effect.World = Matrix.Identity;
			_Effect.View = _View;
			_Effect.Projection = _Proj;
			_Effect.DiffuseColor = _Color.ToVector3();

			_Effect.CurrentTechnique.Passes[0].Apply();



			_GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, v, 0, v.Length / 2);
		}
	}
}
