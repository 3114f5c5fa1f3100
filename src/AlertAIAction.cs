/*
 * Spreads an alarm from one AI to nearby AI. While an alert is in progress, Update fills
 * _alertProgress over timeToAlertOthers seconds; when it is full, a punch-scale plays on the
 * indicator, whose completion removes the ALERT status and, if this unit is still alive, expands
 * the aura, and the aura's completion fades it and notifies AI in range. New alerts are only
 * started while _alertProgress is zero, and only OnEnable zeroes it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlertAIAction : AIAction
{
    public float alertAuraDistance = 12f;

    public Image alertAura;

    public AIStatusDisplayer aiStatus;

    public GameObject alertIndicator;

    public float timeToAlertOthers = 1.5f;

    public float startAlertDistance = 5f;

    private bool _alertInProgress;

    private float _alertProgress;

    private Color _alertAuraColor;

    private GameObject _attentionTarget;

    private void Start()
    {
        if ((bool)alertAura)
        {
            _alertAuraColor = alertAura.color;
        }
    }

    private void Update()
    {
        if (_alertInProgress)
        {
            // Example: with timeToAlertOthers 1.5 each second adds about 0.67, so the bar fills in
            // 1.5 s; clamping keeps it at exactly 1.
            _alertProgress += Time.deltaTime / timeToAlertOthers;
            _alertProgress = Mathf.Clamp(_alertProgress, 0f, 1f);
            if (_alertProgress >= 1f)
            {
                _alertInProgress = false;
                ShowAlertAnimation();
            }
        }
    }

    private void OnEnable()
    {
        _alertInProgress = false;
        _alertProgress = 0f;
        if ((bool)alertAura)
        {
            alertAura.gameObject.SetActive(false);
        }
    }

    public override float EvaluateAction()
    {
        GameObject target = _attackHandler.GetTarget();
        // Used as a proximity check rather than a bid: it returns 0 every time, but starts an
        // alert when the handler's target is within startAlertDistance, comparing squared
        // distances (5 gives 25).
        if ((bool)target && _alertProgress <= 0f && (target.transform.position - base.transform.position).sqrMagnitude <= startAlertDistance * startAlertDistance)
        {
            StartAlert(target);
        }
        return 0f;
    }

    public override void ExecuteAction()
    {
    }

    public override void StopAction()
    {
    }

    protected override void InitAction()
    {
        GetComponent<HealthHandler>().attackedCallback += WasAttacked;
    }

    private void AlertOthers(GameObject target, float alertDistance)
    {
        // Refills the static list shared by all actions; entries without an aiController are
        // skipped.
        LevelInfo.Instance.getAliveObjectsInArea(base.transform.position, alertDistance, _enemiesInRangeList);
        for (int i = 0; i < _enemiesInRangeList.Count; i++)
        {
            if (!_enemiesInRangeList[i].aiController)
            {
                continue;
            }
            WanderingAIAction componentObject = _enemiesInRangeList[i].obj.GetComponent<WanderingAIAction>();
            if ((bool)componentObject)
            {
                componentObject.DetectEnemy(target);
            }
            ChaseAIAction componentObject2 = _enemiesInRangeList[i].obj.GetComponent<ChaseAIAction>();
            // A chaser that already has a target keeps it.
            if ((bool)componentObject2 && componentObject2.GetTarget() == null)
            {
                componentObject2.SetTarget(target);
            }
        }
    }

    private void WasAttacked(GameObject attacker)
    {
        if (_alertProgress <= 0f)
        {
            StartAlert(attacker);
        }
    }

    private void StartAlert(GameObject target)
    {
    }

    private void FadeOutAlertAura()
    {
        if ((bool)alertAura)
        {
            alertAura.DOFade(0f, 0.5f).OnComplete(delegate
            {
                alertAura.gameObject.SetActive(false);
            });
        }
        AlertOthers(_attentionTarget, alertAuraDistance);
    }

    private void AlertOthers()
    {
        aiStatus.RemoveStatus(AIStatus.ALERT, true);
        if (_healthHandler.isDead())
        {
            return;
        }
        if ((bool)alertAura)
        {
            alertAura.color = _alertAuraColor;
            alertAura.transform.localScale = Vector3.zero;
            // Grows to 0.5 + 2 × alertAuraDistance, which is 24.5 for the default 12, over half a
            // second, then fades and alerts others; without an aura image the alert is passed on
            // at once.
            alertAura.transform.DOScale(Vector3.one * (0.5f + alertAuraDistance * 2f), 0.5f).SetEase(Ease.InExpo).OnComplete(FadeOutAlertAura);
            alertAura.gameObject.SetActive(true);
        }
        else
        {
            FadeOutAlertAura();
        }
    }

    private void ShowAlertAnimation()
    {
        alertIndicator.SetActive(true);
        alertIndicator.transform.localScale = Vector3.one;
        alertIndicator.transform.DOPunchScale(new Vector3(1f, 1f, 1f), 1f).OnComplete(AlertOthers);
    }
}
