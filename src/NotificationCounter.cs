/*
 * Counts active shop notifications that are scrolled out of view to the left or right of a
 * horizontal shop scroll, and shows a badge with the count on each side. Awake caches each
 * notification's x offset within the scroll content. Update compares those offsets with the
 * content's position and the viewport width, and scales a badge in or out when its count changes.
 * CenteringOnNotification scrolls to the ShopTiles entry that has the same index as the remembered
 * notification, so the two arrays are indexed in parallel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NotificationCounter : MonoBehaviour
{
    public RectTransform Viewport;
    public RectTransform ScrollContent;

    public NotificationHandler[] Notifications;
    public RectTransform[] ShopTiles;

    public GameObject LeftCounter;
    public GameObject RightCounter;
    public Text LeftCounterText;
    public Text RightCounterText;

    /// <summary>
    /// Only Awake and RefreshNotificationOffsets fill this, so it goes stale if tiles move; its
    /// length must match Notifications because Update indexes both.
    /// </summary>
    float[] notificationsOffsets;

    int leftMostNotificationIndex;
    int rightMostNotificationIndex;

    /// <summary>
    /// -1 differs from every real count, so the first Update always takes the change branch for
    /// each side.
    /// </summary>
    int leftPrevCount = -1;
    int rightPrevCount = -1;

    
    protected virtual void Awake()
    {
        RefreshNotificationOffsets();

        // Badges start collapsed at zero scale until ShowCounter grows them.
        LeftCounter.transform.localScale = Vector3.zero;
        RightCounter.transform.localScale = Vector3.zero;
    }

    public void RefreshNotificationOffsets()
    {
        notificationsOffsets = new float[Notifications.Length];
        for (int i = 0; i < Notifications.Length; ++i)
            notificationsOffsets[i] = getNotificationOffset(Notifications[i].transform);
    }

    /// <summary>
    /// Sums localPosition.x of the notification and each ancestor below ScrollContent, giving its x
    /// in content space. Example: a notification at 10 inside a tile at 300 gives 310. If the chain
    /// reaches the root, the notification is deactivated and the partial sum is returned; after 50
    /// steps the partial sum is returned as well.
    /// </summary>
    private float getNotificationOffset(Transform notification)
    {
        float maxNoListContentOffset = 50;  // To prevent infinite loop.

        float offset = 0f;

        Transform parent = notification;

        for (int iter = 0; iter < maxNoListContentOffset; ++iter)
        {
            float localPositionX = parent.localPosition.x;

            offset += localPositionX;

            parent = parent.parent;

            if (parent == ScrollContent)
            {
                break;
            }
            else if (parent == null)
            {
                notification.gameObject.SetActive(false);

                break;
            }
        }

        return offset;
    }
    protected virtual void Update()
    {
        float diff = ScrollContent.localPosition.x;

        int leftNeededCount = 0;
        int rightNeededCount = 0;

        leftMostNotificationIndex = 0;
        // These defaults are kept when nothing is hidden on a side: tile 0 on the left and the
        // last tile on the right.
        rightMostNotificationIndex = ShopTiles.Length - 1;

        // A notification must lie at least 25 units past a viewport edge to be counted.
        float minOffsetToSummonCounter = 25f;

        for (int i = 0; i < Notifications.Length; ++i)
        {
            // Inactive objects are skipped, including those that getNotificationOffset
            // deactivated.
            if (Notifications[i].IsNotificationActive() && Notifications[i].gameObject.activeSelf)
            {
                float offset = notificationsOffsets[i];

                // diff + offset is the notification's x within the viewport. Example: content at
                // -400 and offset 310 give -90, which is below -25, so it counts left. In the else
                // branch, subtracting the viewport width and comparing with 25 detects
                // notifications past the right edge.
                if (diff + offset < -minOffsetToSummonCounter)
                {
                    ++leftNeededCount;
                    // Because the scan runs in index order, this ends as the highest hidden index
                    // on the left.
                    leftMostNotificationIndex = i;
                }
                else if (diff + offset - Viewport.rect.width > minOffsetToSummonCounter)
                {
                    ++rightNeededCount;

                    // Keeps the lowest hidden index on the right.
                    if (i < rightMostNotificationIndex)
                    {
                        rightMostNotificationIndex = i;
                    }
                }
            }
        }

        UpdateNotificationCounter(leftNeededCount, ref leftPrevCount, LeftCounterText, LeftCounter);
        UpdateNotificationCounter(rightNeededCount, ref rightPrevCount, RightCounterText, RightCounter);
    }

    /// <summary>
    /// Acts only when the count changes. At zero the text is left alone, so the shrinking badge
    /// keeps its last number. The badge is shown when rising from zero or the initial -1, and
    /// hidden on reaching zero. When a count starts at zero, the show is immediately replaced by
    /// the hide.
    /// </summary>
    private void UpdateNotificationCounter(int currNotificationCount, ref int prevCount, Text counterText, GameObject counter)
    {
        if (prevCount != currNotificationCount)
        {
            if (currNotificationCount != 0)
            {
                counterText.text = currNotificationCount.ToString();
            }

            if (prevCount <= 0)
            {
                ShowCounter(counter);
            }

            if (currNotificationCount == 0)
            {
                HideCounter(counter);
            }

            prevCount = currNotificationCount;
        }
    }

    private void ShowCounter(GameObject counter)
    {
        // Killing first stops a running show or hide, so two scale tweens never overlap.
        counter.transform.DOKill();

        counter.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).SetDelay(0.02f);
    }

    private void HideCounter(GameObject counter)
    {
        counter.transform.DOKill();

        counter.transform.DOScale(0f, 0.4f).SetEase(Ease.OutExpo).SetDelay(0.02f);
    }

    public void CenteringOnNotification(bool isDirectionLeft)
    {
        RectTransform tile;
        int notificationDestIndex = 0;
        if (isDirectionLeft)
        {
            notificationDestIndex = leftMostNotificationIndex;
        }
        else
        {
            notificationDestIndex = rightMostNotificationIndex;
        }

        // Skips indices outside ShopTiles, such as -1 when ShopTiles is empty.
        if (notificationDestIndex >= 0 && notificationDestIndex < ShopTiles.Length)
        {
            tile = ShopTiles[notificationDestIndex];

            // Looks the scroll view up by name on each call, so an object named ShopScrollView
            // with a ScrollToObjectHandler must exist.
            GameObject.Find("ShopScrollView").GetComponent<ScrollToObjectHandler>().ScrollHorizontally(tile);
        }
    }
}
