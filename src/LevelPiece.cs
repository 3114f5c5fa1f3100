using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Open sides of a level piece; each side maps to a world axis as its tooltip states.
/// </summary>
[System.Serializable]
public class Connections
{
	/** Top is positive Z */
	[Tooltip("Top is positive Z")]
	public PieceConnection  top;
	/** Right is positive X */
	[Tooltip("Right is positive X")]
	public PieceConnection  right;
	/** Left is negative X */
	[Tooltip("Left is negative X")]
	public PieceConnection  left;
	/** Bottom is negative Z */
	[Tooltip("Bottom is negative Z")]
	public PieceConnection  bottom;

	public override string ToString()
	{
		return "Connections:[TOP:" + top + ", RIGHT:" + right + ", LEFT:" + left + ", BOTTOM:" + bottom + "]";
	}
}

public class LevelPiece : MonoBehaviour
{
  public int                width;
  public int                height;
  
  public Connections        connections;

  // Setting this to false means that if two of these pieces connect to eachother the original piece will not be
  // destroyed but both can be kept.
  public bool               destroyOldPiece = true;

  [HideInInspector]public int                x;
  [HideInInspector]public int                y;
  /// <summary>
  /// Set while placing the piece, so hidden from the inspector.
  /// </summary>
  [HideInInspector]public List<Connections>  rotatedConnections = new List<Connections>();
  [HideInInspector]public List<int>          possibleRotations = new List<int>();
}
