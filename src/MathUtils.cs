using UnityEngine;

public static class MathUtils
{
	/// <summary>
	/// Rotates a 2D integer vector by the given angle.
	/// </summary>
	/// <param name="vector">The vector to rotate.</param>
	/// <param name="angle">The angle to rotate. 0, 90, 180 and 270 are exact; other angles are rounded to the nearest integer vector.</param>
	/// <returns>The rotated vector.</returns>
	public static Vector2Int RotateVector2Int(this Vector2Int vector, int angle)
	{
		// Counter-clockwise turn, so (1, 0) at 90 becomes (0, 1).
		switch (angle)
		{
		case 0:
			return vector;
		case 90:
			return new Vector2Int(-vector.y, vector.x);
		case 180:
			return new Vector2Int(-vector.x, -vector.y);
		case 270:
			return new Vector2Int(vector.y, -vector.x);
		default:
		{
			Vector3 vector2 = new Vector3(vector.x, vector.y, 0f);
			Vector3 vector3 = Quaternion.Euler(0f, 0f, angle) * vector2;
			return new Vector2Int(Mathf.RoundToInt(vector3.x), Mathf.RoundToInt(vector3.y));
		}
		}
	}

	/// <summary>
	/// Uses a different convention from RotateVector2Int: up is 0 and angles go clockwise; anything
	/// but a unit axis vector gives 0.
	/// </summary>
	public static int Vector2IntToRotation(Vector2Int vector)
	{
		if (vector.x == 0 && vector.y == 1)
		{
			return 0;
		}
		if (vector.x == 1 && vector.y == 0)
		{
			return 90;
		}
		if (vector.x == 0 && vector.y == -1)
		{
			return 180;
		}
		if (vector.x == -1 && vector.y == 0)
		{
			return 270;
		}
		return 0;
	}

	public static bool IsOutOfBounds(this Vector2Int point, int[,] array)
	{
		if (point.x < 0 || point.y < 0 || point.x > array.GetLength(0) - 1)
		{
			return true;
		}
		return point.y > array.GetLength(1) - 1;
	}

	/// <summary>
	/// x wins over y, so (2, 3) gives (1, 0); zero gives zero.
	/// </summary>
	public static Vector2Int NormalizeDirection(this Vector2Int vector)
	{
		if (vector.x > 0)
		{
			return new Vector2Int(1, 0);
		}
		if (vector.x < 0)
		{
			return new Vector2Int(-1, 0);
		}
		if (vector.y > 0)
		{
			return new Vector2Int(0, 1);
		}
		if (vector.y < 0)
		{
			return new Vector2Int(0, -1);
		}
		return Vector2Int.zero;
	}
}
