/*
 * Swaps the sprite of the attached Image at random intervals, each picked between minWaitTime and
 * maxWaitTime seconds. Awake makes sure the shown sprite belongs to the list, OnEnable takes its
 * index and draws the first wait, and Update counts elapsed time until the wait is over, then
 * draws a new wait and a new sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Image))]
public class RandomSpritePicker : MonoBehaviour
{
    [SerializeField] private Sprite[] sprites;
    [SerializeField] private bool canPickSameTwice = true;
    [SerializeField, Range(0f, 1f)] private float minWaitTime;
    [SerializeField, Range(0f, 1f)] private float maxWaitTime;

    private Image image;
    private int currentSpriteIndex;
    
    private float timerTail;
    private float timerHead;

    private void Awake()
    {
        image = GetComponent<Image>();
        // A missing sprite, or one not in the array, is replaced with the first entry, so the
        // index lookup in OnEnable finds a valid position. The array must hold at least one
        // sprite.
        if (!image.sprite || Array.IndexOf(sprites, image.sprite) < 0)
        {
            image.sprite = sprites[0];
        }
    }

    private void OnEnable()
    {
        currentSpriteIndex = Array.IndexOf(sprites, image.sprite);
        generateRandomTimerHead();
    }

    private void Update()
    {
        // Time left over past the wait is carried forward. With a wait of 0.4 and an elapsed total
        // of 0.45, 0.05 remains toward the next wait.
        timerTail += Time.deltaTime;
        
        if(timerTail < timerHead)
            return;
        
        timerTail -= timerHead;
        
        generateRandomTimerHead();
        pickRandomSprite();
    }

    private void generateRandomTimerHead()
    {
        timerHead = Random.Range(minWaitTime, maxWaitTime);
    }
    
    private void pickRandomSprite()
    {
        int pickedIndex;
        // With only one sprite, that sprite is picked again regardless of canPickSameTwice.
        do
        {
            pickedIndex = Random.Range(0, sprites.Length);
        } 
        while (!(canPickSameTwice || sprites.Length < 2 || pickedIndex != currentSpriteIndex));
        
        currentSpriteIndex = pickedIndex;
        image.sprite = sprites[currentSpriteIndex];
    }
}
