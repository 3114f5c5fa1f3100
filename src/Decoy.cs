using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lure that pulls nearby AI onto itself once, then keeps emitting AI sound every second while
/// enabled.
/// </summary>
public class Decoy : MonoBehaviour
{
	public AudioSource StartAudioSourceRef;
	public AudioSource LoopAudioSourceRef;
	public float       LoopStartDelay;
	
	public float               attractDistance = 15f;
	private List<ObjectInfo>   enemiesInRangeList;
	private AISoundSource	   aiSoundSource;

	void Awake()
	{
		enemiesInRangeList = new List<ObjectInfo>(20);
		aiSoundSource = GetComponent<AISoundSource>();
		aiSoundSource.soundDistance = attractDistance;
	}
	
	void OnEnable()
	{
		// Restarted on every enable; Unity stops coroutines when the object is disabled.
		StartCoroutine(AttractEnemies());
		PlaySounds();
	}
	
	/// <summary>
	/// Coroutine to collect nearby enemies and cause them to attack
	/// </summary>
	/// <returns></returns>
	IEnumerator AttractEnemies()
	{
		// Initial attract enemies delay. This accounts for destruction of the tiki when hit with AoE.
		yield return CoroutineUtils.General.WaitFor1000Ms;
		AttractNearbyEnemies();
		
		while(true)
		{
			yield return CoroutineUtils.General.WaitFor1000Ms;
			
			// Generate ai sound
			aiSoundSource.GenerateAISoundSource(transform.position);
		}
	}

	private void AttractNearbyEnemies()
	{
		// Collected only once, 1 s after enable; later arrivals respond only to the repeated AI
		// sound.
		LevelInfo.Instance.getAliveObjectsInArea(transform.position, attractDistance, enemiesInRangeList);
		for(int i = 0; i < enemiesInRangeList.Count; i++)
		{
			if(enemiesInRangeList[i].aiController != null)
			{
				// AI which are wandering idly.
				WanderingAIAction wanderingAction = enemiesInRangeList[i].obj.GetComponent<WanderingAIAction>();
				if(wanderingAction != null)
				{
					wanderingAction.DetectEnemy(this.gameObject);
				}
				
				// AI which are already chasing
				ChaseAIAction chaseAction = enemiesInRangeList[i].obj.GetComponent<ChaseAIAction>();
				if(chaseAction != null)
				{
					chaseAction.SetTarget(this.gameObject);
				}
			}
		}
	}

	void PlaySounds()
	{
		StartAudioSourceRef.Play();
		StartCoroutine(LoopSoundRoutine());
	}

	IEnumerator LoopSoundRoutine()
	{
		yield return new WaitForSeconds(LoopStartDelay);
		LoopAudioSourceRef.Play();
	}

	void OnDisable()
	{
		// Only the loop needs stopping; a pending loop start is cancelled along with the disabled
		// coroutines.
		LoopAudioSourceRef.Stop();
	}
}
