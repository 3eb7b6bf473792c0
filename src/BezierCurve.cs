/*
 * Evaluates a cubic Bezier curve: Init builds four control points from two endpoints, and
 * GetPointAtTime samples positions along the curve.
 */
using UnityEngine;

/*
 * cubic Bezier curve 
 */

class BezierCurve {
	readonly Vector3[] _p = new Vector3[4];

	public BezierCurve ()
	{

	}

	public void Init(Vector3 from, Vector3 to)
	{
		_p [0] = from;
		_p [1] = from + ((from.x < to.x) ? (Vector3.right * 0.2f) : (Vector3.left * 0.2f)) + (Vector3.down * 0.1f);
		// The second handle is 1 unit sideways toward the start's side of the target and 0.3 above
		// it.
		_p [2] = to + ((from.x > to.x) ? (Vector3.right * 1f) : (Vector3.left * 1f)) + (Vector3.up * 0.3f);
		_p [3] = to;
	}

	public Vector3 GetPointAtTime(float t) {
		// t = 0..1
		var  u = (1f - t);
		var  tt = t * t;
		var  uu = u * u;
		var  uuu = uu * u;
		var  ttt = tt * t;

		// At t=0 this gives _p[0] and at t=1 it gives _p[3].
		return uuu * _p [0] + 3 * uu * t * _p [1] + 3 * u * tt * _p [2] + ttt * _p [3];
	}
}
