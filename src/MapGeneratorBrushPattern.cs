/*
 * Pattern asset of nine tile rules; on load it copies the flat array into a 3x3 grid, row i taking
 * indices i*3 to i*3+2.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewMapGeneratorBrushPattern", menuName = "Config/MapGenerator/BrushPattern")]
public class MapGeneratorBrushPattern : ScriptableObject
{
	public TileRule[] TileRules = new TileRule[9];
	public TileRule[,] TileRulesGrid = new TileRule[3, 3];

	private void OnEnable()
	{
		for(int i = 0; i < 3; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				TileRulesGrid[i, j] = TileRules[i * 3 + j];
			}
		}
	}
}
