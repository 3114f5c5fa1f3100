/*
 * Highlights one navigation button at a time and slides a ribbon to it, along y when vertical is
 * set and along x when horizontal is set. Other code reaches the bar through the static inst set
 * in Awake. Notification handlers are refreshed when GameData raises its token or skill-upgrade
 * events while the bar is enabled, or after a delay through Invoke. Start needs at least one entry
 * in NavigationButtons, since First throws on an empty list.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// this is used in the main menu for the navigation bar with the buttons
/// </summary>
public class MenuNavigationBar : MonoBehaviour
{
    public static MenuNavigationBar inst;

    public List<NavigationButton> NavigationButtons;

    public RectTransform Ribbon;

    public List<SkillsNotificationHandler> NotificationHandlers;

    public bool vertical = true;
    public bool horizontal;

    private NavigationButton currentActiveButton;

    private void Awake()
    {
        inst = this;
    }

    public void Start()
    {
        currentActiveButton = null;

        // When not vertical, the first button goes through ChangeActiveButton and the ribbon is
        // tweened to it. When vertical, the button is only recorded as current, so the ribbon is
        // not moved.
        if (!vertical)
        {
            ChangeActiveButton(NavigationButtons.First());
        }
        else
        {
            currentActiveButton = NavigationButtons.First();
        }

        currentActiveButton.Colorize(true);
    }

    public void ScheduleUpdateNotifications(int timeInSeconds)
    {
        // Invoke finds the method by its string name, so this string must match
        // UpdateNotificationsStatus if that method is renamed.
        Invoke("UpdateNotificationsStatus", timeInSeconds);
    }

    public void UpdateNotificationsStatus()
    {
        for (int i = 0; i < NotificationHandlers.Count; i++)
        {
            NotificationHandlers[i].UpdateNotificationStatus();
        }
    }

    public void HideActiveButtonHighlight()
    {
        // With no current button, the first button is un-highlighted instead. Clearing
        // currentActiveButton lets the next ChangeActiveButton call go through even for the same
        // button.
        if (currentActiveButton == null)
        {
            NavigationButtons.First().Colorize(false);
        }
        else
        {
            currentActiveButton.Colorize(false);
        }

        Ribbon.gameObject.SetActive(false);
        currentActiveButton = null;
    }

    public void ChangeActiveButton(NavigationButton navigationButton)
    {
        Ribbon.gameObject.SetActive(true);

        if (currentActiveButton != navigationButton)
        {
            changeActiveButton(navigationButton);
        }
    }

    private void changeActiveButton(NavigationButton navigationButton)
    {
        for (int i = 0; i < NavigationButtons.Count; i++)
        {
            if (NavigationButtons[i] == navigationButton)
            {
                //let the ribbon import the position of the element with which he needs to eventually..overlap?
                float x = 0;
                float y = 0;

                // x holds the target coordinate and y holds the ribbon's current one. For example,
                // with vertical set, a button at y=-120 and the ribbon at y=0 give a 0.25 s tween
                // from 0 to -120.
                if (vertical)
                {
                    x = NavigationButtons[i].transform.localPosition.y;
                    y = Ribbon.localPosition.y;
                }

                if (horizontal)
                {
                    x = NavigationButtons[i].transform.localPosition.x;
                    y = Ribbon.localPosition.x;
                }

                if (Ribbon.gameObject.activeSelf)
                {
                    // SetTarget tags each tween with the ribbon, so DOKill stops a tween still
                    // running from an earlier click.
                    Ribbon.DOKill();
                    DOTween.To(updateRibbonPosition, y, x, 0.25f).SetEase(Ease.OutBack).SetTarget(Ribbon);
                }
                else
                {
                    if (vertical)
                    {
                        Ribbon.localPosition = new Vector3(0, x);
                    }

                    if (horizontal)
                    {
                        Ribbon.localPosition = new Vector3(x, 0);
                    }
                }
            }
        }

        navigationButton.Colorize(true);

        if (currentActiveButton != null)
        {
            currentActiveButton.Colorize(false);
        }

        currentActiveButton = navigationButton;
    }

    private void updateRibbonPosition(float value)
    {
        if (vertical)
        {
            Ribbon.localPosition = new Vector3(0, value);
        }

        if (horizontal)
        {
            Ribbon.localPosition = new Vector3(value, 0);
        }
    }
    private void OnEnable()
    {
        // Unsubscribed in OnDisable, so a disabled bar receives no updates.
        if (GameData.Instance)
        {
            GameData.Instance.TokensAdded += UpdateNotificationsStatus;
            GameData.Instance.SkillUpgraded += UpdateNotificationsStatus;
        }
    }
    private void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.TokensAdded -= UpdateNotificationsStatus;
            GameData.Instance.SkillUpgraded -= UpdateNotificationsStatus;
        }
    }
}
