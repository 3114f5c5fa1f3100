/*
 * Shows a time value split into days, hours, minutes, seconds and hundredths across separate UI
 * Text components, laid out by a mask string such as "[hh]:[mm]:[ss]". On initialization the mask
 * is parsed into three bit masks: which units appear, which pad to two digits, and which stay
 * visible at zero. The literal text between tokens goes into the "after" Text of the unit before
 * it. SetTime then converts seconds to hundredths, formats each shown unit from precomputed digit
 * strings, and toggles its Text objects. A DOTween punch-scale effect can also be played on the
 * timer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LightweightMaskTimer:MonoBehaviour
{
    public const int MAX_TIMER_VALUE = Int32.MaxValue;

    [SerializeField]
    protected TimerTextElements timerTextElements;

    /// <summary>
    /// Token case and length set the behaviour: doubled letters ([hh]) pad to two digits and a
    /// single letter ([h]) does not. Upper case ([HH] or [H]) keeps the unit visible when its value
    /// is zero.
    /// </summary>
    [SerializeField, Tooltip("Available: [dd] [hh] [mm] [ss] [ll]")]
    private string timerMask;
    
    /// <summary>
    /// Optional; when assigned, it receives the punch-scale tween instead of this object's
    /// transform.
    /// </summary>
    [ SerializeField ]
    private GameObject punchGameObject;
    
    /// <summary>
    /// Strings "00" to "99" indexed by value, built once in initialize so SetTime reuses cached
    /// strings instead of formatting numbers.
    /// </summary>
    private string[] numbersPool;
    /// <summary>
    /// Holds only 0 to 9; values of 10 and up always come from numbersPool, whose entries there
    /// have no leading zero anyway.
    /// </summary>
    private string[] numbersPoolNoLeadingZero;
		
    private short showingMask; // Bit combination of  1 = show Days, 2 = show Hours, 4 = show Minutes, 8 = show Seconds, 16 = show Milliseconds
    private short showingLeadingZeroMask; // Bit combination of  1 = Days shows leading zero, 2 = Hours shows leading zero, 4 = Minutes shows leading zero, 8 = Seconds shows leading zero, 16 = Milliseconds shows leading zero
    private short showingWhenZeroMask; // Bit combination of  1 = Days shows when zero, 2 = Hours shows when zero, 4 = Minutes shows when zero, 8 = Seconds shows when zero, 16 = Milliseconds shows when zero
    /// <summary>
    /// Holds the matched token for each shown unit, in days-to-hundredths order; it exists only
    /// while processMask runs and is null afterwards.
    /// </summary>
    private List<string> elementsToSplit;

    private bool isInitialized = false;

    private Tweener punchTweener = null;
		
    private const short DAYS_MASK = 1;
    private const short HOURS_MASK = 2;
    private const short MINUTES_MASK = 4;
    private const short SECONDS_MASK = 8;
    private const short MILLISECONDS_MASK = 16;

    private void Awake()
    {
        InitializeIfNotInitialized();
    }

    public void InitializeIfNotInitialized()
    {
        if (isInitialized)
            return;
        
        // These case-sensitive replacements turn a capital unit letter written right after a
        // token, as in "[hh]H", into the localized symbol. They run once, before the mask is
        // parsed.
        var lang = GameData.Instance.GetPlayerLanguage();
        
        if (!string.IsNullOrEmpty(lang) && lang.Equals("ja"))
        {
            timerMask = timerMask.Replace("]D", "]日");
            timerMask = timerMask.Replace("]H", "]時");
            timerMask = timerMask.Replace("]M", "]分");
            timerMask = timerMask.Replace("]S", "]秒");
        }
        if(!string.IsNullOrEmpty(lang) && lang.Equals("zhCN"))
        {
            timerMask = timerMask.Replace("]D", "]天");
            timerMask = timerMask.Replace("]H", "]小时");
            timerMask = timerMask.Replace("]M", "]分");
            timerMask = timerMask.Replace("]S", "]秒");
        }
        initialize();
    }

    public virtual void SetTime(float time)
    {
        // Seconds are scaled to hundredths and truncated, so 3725.5 becomes 372550, which splits
        // into 0 days, 1 hour, 2 minutes, 5 seconds and 50 hundredths. Each unit is computed
        // independently, so with only [mm]:[ss] in the mask the same value shows 02:05 and the
        // hour is not folded into minutes.
        int remaining = (int)(time * 100);
			
        updateSingleTextElement(DAYS_MASK, timerTextElements.DaysText, timerTextElements.AfterDaysText , remaining);
        updateSingleTextElement(HOURS_MASK, timerTextElements.HoursText, timerTextElements.AfterHoursText, remaining);
        updateSingleTextElement(MINUTES_MASK, timerTextElements.MinutesText, timerTextElements.AfterMinutesText, remaining);
        updateSingleTextElement(SECONDS_MASK, timerTextElements.SecondsText, timerTextElements.AfterSecondsText, remaining);
        updateSingleTextElement(MILLISECONDS_MASK, timerTextElements.MillisecondsText, timerTextElements.AfterMillisecondsText, remaining);
    }

    public Tweener PunchScaleTimer(Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
    {
        // Completing with callbacks runs the previous tween's OnComplete, which clears
        // punchTweener before the new tween is stored.
        var tween = punchTweener;
        tween?.Complete(true);

        // This object's scale is reset even when punchGameObject is the transform being punched.
        transform.localScale = Vector3.one;

        Transform target = punchGameObject ? punchGameObject.transform : transform;
        // The tween is targeted at LevelController.Instance, so DOTween operations filtered by
        // that target also affect it; the field is cleared when the tween finishes.
        punchTweener = target.DOPunchScale(punch, duration, vibrato, elasticity).SetTarget(LevelController.Instance)
            .OnComplete(() =>
            {
                punchTweener = null;
            });
        return punchTweener;
    }
    
    /// <summary>
    /// The new mask is parsed as given, without the language substitutions done at initialization,
    /// and numbers are not refreshed until the next SetTime.
    /// </summary>
    public void ChangeMask(string newMask)
    {
        timerMask = newMask;
        processMask();
    }

    protected virtual void initialize()
    {
        if (isInitialized)
            return;
        
        numbersPool = new string[100];
        numbersPoolNoLeadingZero = new string[10];
        for (var i = 0; i < 10; i++)
        {
            numbersPool[i] = "0" + i;
            numbersPoolNoLeadingZero [i] = Convert.ToString(i);
        }
        for (var i = 10; i < 100; i++)
        {
            numbersPool[i] = i.ToString();
        }
        // Parsing must come before SetTime(0), which reads the bit masks; at zero, only units
        // whose token is upper case end up visible.
        processMask();
        SetTime(0);

        isInitialized = true;
    }

    private void processMask()
    {
        // Every mask is rebuilt from scratch so that a replaced mask drops units from the previous
        // one.
        elementsToSplit = new List<string>();
        showingMask = 0;
        showingLeadingZeroMask = 0;
        showingWhenZeroMask = 0;
        checkIfShowingAndMark("[dd]", DAYS_MASK, timerTextElements.DaysText, timerTextElements.AfterDaysText);
        checkIfShowingAndMark("[hh]", HOURS_MASK, timerTextElements.HoursText, timerTextElements.AfterHoursText);
        checkIfShowingAndMark("[mm]", MINUTES_MASK, timerTextElements.MinutesText, timerTextElements.AfterMinutesText);
        checkIfShowingAndMark("[ss]", SECONDS_MASK, timerTextElements.SecondsText, timerTextElements.AfterSecondsText);
        checkIfShowingAndMark("[ll]", MILLISECONDS_MASK, timerTextElements.MillisecondsText, timerTextElements.AfterMillisecondsText);
        // After-texts need the complete elementsToSplit list, so they are resolved only once every
        // unit has been checked.
        processAfterTexts();
        elementsToSplit = null;
    }

    private void processAfterTexts()
    {
        // splitIndex advances only for shown units, which keeps it aligned with elementsToSplit,
        // since that list also holds one entry per shown unit in this same order.
        var splitIndex = 0;
        var text = getTextAfter(DAYS_MASK, ref splitIndex);
        if (text != null)
            setTextAndActivate(timerTextElements.AfterDaysText, text);
        else if (timerTextElements.AfterDaysText)
        {
            timerTextElements.AfterDaysText.gameObject.SetActive(false);
        }
			
        text = getTextAfter(HOURS_MASK, ref splitIndex);
        if (text != null)
            setTextAndActivate(timerTextElements.AfterHoursText, text);
        else if (timerTextElements.AfterHoursText)
        {
            timerTextElements.AfterHoursText.gameObject.SetActive(false);
        }
			
        text = getTextAfter(MINUTES_MASK, ref splitIndex);
        if (text != null)
            setTextAndActivate(timerTextElements.AfterMinutesText, text);
        else if (timerTextElements.AfterMinutesText)
        {
            timerTextElements.AfterMinutesText.gameObject.SetActive(false);
        }
			
        text = getTextAfter(SECONDS_MASK, ref splitIndex);
        if (text != null)
            setTextAndActivate(timerTextElements.AfterSecondsText, text);
        else if (timerTextElements.AfterSecondsText)
        {
            timerTextElements.AfterSecondsText.gameObject.SetActive(false);
        }
			
        text = getTextAfter(MILLISECONDS_MASK, ref splitIndex);
        if (text != null)
            setTextAndActivate(timerTextElements.AfterMillisecondsText, text);
        else if(timerTextElements.AfterMillisecondsText)
        {
            timerTextElements.AfterMillisecondsText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tries the two-letter token first, then the one-letter form. When a match is found, it sets
    /// the unit's bits, records the exact token for splitting and activates both Text objects;
    /// otherwise it deactivates them.
    /// </summary>
    private void checkIfShowingAndMark(string element, short maskAddValue, Text textComponent, Text afterTextComponent)
    {
        while (true)
        {
            var startingIndex = timerMask.IndexOf(element,StringComparison.OrdinalIgnoreCase);
            if (startingIndex >= 0)
            {
                // time to check if we have "single digit"
                // AKA "[hh][hh]" (double) or  "[hh]" (single) masks
                if (element.Length == 4)
                {
                    // The search ignores case, so the two letters are compared as written; unless
                    // they are identical, the token is treated as its one-letter form.
                    if (timerMask.Substring(startingIndex + 1, 1) != timerMask.Substring(startingIndex + 2, 1))
                    {
                        element = Convert.ToString("[" + element[1].ToString() + "]");
                    }
                }
				
                showingMask |= maskAddValue;
                if (element.Length == 4)
                    showingLeadingZeroMask |= maskAddValue;
                // Contains is case-sensitive, so only an upper-case token such as [HH] or [H] sets
                // the show-when-zero bit.
                if (timerMask.Contains(element.ToUpper()))
                {
                    showingWhenZeroMask |= maskAddValue;
                }
                elementsToSplit.Add(element);
                if (textComponent)
                    textComponent.gameObject.SetActive(true);
                if (afterTextComponent)
                    afterTextComponent.gameObject.SetActive(true);

                return;
            }
            // The two-letter form was not found, so the search is retried once with the one-letter
            // token; a failed one-letter search ends the loop and hides the unit.
            if (element.Length == 4)
            {
                element = Convert.ToString("[" + element[1].ToString() + "]");
                continue;
            }

            break;
        }

        // If we get here --> We are not showing the element
        if (textComponent)
            textComponent.gameObject.SetActive(false);
        if (afterTextComponent)
            afterTextComponent.gameObject.SetActive(false);
    }

    private String getTextAfter(short maskValue, ref int splitIndex)
    {
        if (!isShowing(maskValue))
            return null;

        return getElementAfter(splitIndex++);
    }
		
    private bool isShowing(short maskCheck)
    {
        return (showingMask & maskCheck) == maskCheck;
    }

    private bool shouldShowLeadingZero(short maskCheck)
    {
        return (showingLeadingZeroMask & maskCheck) == maskCheck;
    }
		
    private bool shouldShowWhenZero(short maskCheck)
    {
        return (showingWhenZeroMask & maskCheck) == maskCheck;
    }

    /// <summary>
    /// Returns the literal text between this token and the next recorded one, or up to the end of
    /// the mask for the last token. For example, in "[hh]:[mm]m" hours get ":" and minutes get "m".
    /// Positions come from each token's first case-insensitive match, and text before the first
    /// token is assigned to no element.
    /// </summary>
    private String getElementAfter(int splitIndex)
    {
        var startIndex = timerMask.IndexOf(elementsToSplit[splitIndex],StringComparison.OrdinalIgnoreCase) + elementsToSplit[splitIndex].Length;
        if (splitIndex == elementsToSplit.Count - 1)
            return timerMask.Substring(startIndex);
			
        var nextIndex = timerMask.IndexOf(elementsToSplit[splitIndex + 1],StringComparison.OrdinalIgnoreCase);
        return timerMask.Substring(startIndex, nextIndex - startIndex);
    }

    private static void setTextAndActivate(Text textComponent, String text)
    {
        if (!textComponent)
            return;
        textComponent.text = text;
        textComponent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Computes this unit's share of the hundredths count and writes the cached digit string. Any
    /// unit present in the mask needs its number Text assigned, because it is used without a null
    /// check.
    /// </summary>
    private void updateSingleTextElement(short elementMask, Text textComponent, Text textAfterComponent, int currentTime)
    {
        if (!isShowing(elementMask))
            return;

        int remainingThisElement;
        switch (elementMask)
        {
            case DAYS_MASK:  
                // Days have no upper bound here; at 100 or more no pooled string exists, so the
                // text keeps its previous value.
                remainingThisElement = currentTime / (24 * 60 * 60 * 100);  
                break;
            case HOURS_MASK: 
                remainingThisElement = (currentTime % (24 * 60 * 60 * 100)) / (60 * 60 * 100);
                break;
            case MINUTES_MASK: 
                remainingThisElement = (currentTime % (60 * 60 * 100)) / (60 * 100);
                break;
            case SECONDS_MASK: 
                remainingThisElement = (currentTime % (60 * 100)) / 100;
                break;
            case MILLISECONDS_MASK: 
                remainingThisElement = currentTime % 100;
                break;
            default: remainingThisElement = 0;

                break;
        }
			
        // A zero unit is hidden together with its after-text unless its token was upper case.
        if (remainingThisElement == 0)      // Display logic if remaining element is 0
        {
            if (!shouldShowWhenZero(elementMask)) // Don't show any Text if we should not show this element
            {
                textComponent.gameObject.SetActive(false);
                if (textAfterComponent)
                    textAfterComponent.gameObject.SetActive(false);
                return;
            }
            textComponent.gameObject.SetActive(true);
            if (textAfterComponent)
                textAfterComponent.gameObject.SetActive(true);
            // Show single "00" or "0" if we should show this element
            if (shouldShowLeadingZero(elementMask))
            {
                textComponent.text = numbersPool[remainingThisElement];
                return;
            }
            textComponent.text = numbersPoolNoLeadingZero[remainingThisElement];
            return;
        }
        // Display logic if remaining element is not 0
        // Since we are showing this element - Show corresponding GOs
        textComponent.gameObject.SetActive(true);
        if (textAfterComponent)
            textAfterComponent.gameObject.SetActive(true);
        // Show multiple digit numbers
        if (remainingThisElement < 10)   // Single digits
        {
            // With negative time the divisions truncate toward zero, so -1.5 seconds gives -1 for
            // seconds. That value is shown as zero here even when show-when-zero is off.
            if (remainingThisElement < 0)   // Display logic if time is negative for some reason
            {
                remainingThisElement = 0;
            }
            // Single Digits
            if (shouldShowLeadingZero(elementMask))
            {
                if (remainingThisElement < numbersPool.Length) // Don't show logic if time is above the MAX_VALUE we support
                    textComponent.text = numbersPool[remainingThisElement];
                return;
            }
            if (remainingThisElement < numbersPoolNoLeadingZero.Length)
                textComponent.text = numbersPoolNoLeadingZero[remainingThisElement];
            return;
        }
        // Tens and greater
        if (remainingThisElement < numbersPool.Length) // Don't show logic if time is above the MAX_VALUE we support
            textComponent.text = numbersPool[remainingThisElement];
    }

    /// <summary>
    /// Hide all possible elements, is used before activating in level per ex
    /// </summary>
    public void HideAllTimerElements()
    {
        // Uses Unity's null check so unassigned references are skipped; these stay hidden until
        // processMask or SetTime activates them again.
        if (timerTextElements.AfterDaysText != null)
            timerTextElements.AfterDaysText.gameObject.SetActive(false);
        if (timerTextElements.AfterHoursText != null)
            timerTextElements.AfterHoursText.gameObject.SetActive(false);
        if (timerTextElements.AfterMinutesText != null)
            timerTextElements.AfterMinutesText.gameObject.SetActive(false);
        if (timerTextElements.AfterSecondsText != null)
            timerTextElements.AfterSecondsText.gameObject.SetActive(false);
        if (timerTextElements.AfterMillisecondsText != null)
            timerTextElements.AfterMillisecondsText.gameObject.SetActive(false);
        if (timerTextElements.DaysText != null) 
            timerTextElements.DaysText.gameObject.SetActive(false);
        if (timerTextElements.HoursText != null) 
            timerTextElements.HoursText.gameObject.SetActive(false);
        if (timerTextElements.MinutesText != null) 
            timerTextElements.MinutesText.gameObject.SetActive(false);
        if (timerTextElements.SecondsText != null) 
            timerTextElements.SecondsText.gameObject.SetActive(false);
        if (timerTextElements.MillisecondsText != null) 
            timerTextElements.MillisecondsText.gameObject.SetActive(false);
    }
}
