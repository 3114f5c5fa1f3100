/*
 * Weighted random prefab picking: Initialize builds running totals of the frequencies, and
 * GetRandomPrefab draws a value between 0 and the total and returns the first entry whose running
 * total exceeds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeightedFrequencyPrefabsContainer
{
	public List<WeightedFrequencyPrefab> WeightedFrequencyPrefabs;

	private float totalFrequency;
	private float[] cachedThresholdFrequencies;
	
	/// <summary>
	/// Must run before GetRandomPrefab and again after the list changes, since the totals are
	/// cached.
	/// </summary>
	public void Initialize()
	{
		totalFrequency = 0.0f;
		cachedThresholdFrequencies = new float[WeightedFrequencyPrefabs.Count];

		for(int i = 0; i < WeightedFrequencyPrefabs.Count; i++)
		{
			totalFrequency += WeightedFrequencyPrefabs[i].Frequency;
			cachedThresholdFrequencies[i] = totalFrequency;
		}
	}

	/// <summary>
	/// Example: frequencies 1 and 3 give totals 1 and 4, so a draw of 2.5 returns the second
	/// prefab; a draw equal to the total matches no threshold and falls back to the first entry.
	/// </summary>
	public GameObject GetRandomPrefab()
	{
		float randomFrequency = UnityEngine.Random.Range(0, totalFrequency);

		for(int i = 0; i < WeightedFrequencyPrefabs.Count; i++)
			if (randomFrequency < cachedThresholdFrequencies[i])
				return WeightedFrequencyPrefabs[i].Prefab;
		
		return WeightedFrequencyPrefabs[0].Prefab;
	}
}

[Serializable]
public class WeightedFrequencyPrefab
{
	public GameObject Prefab;
	public float Frequency;
}
