/*
 * Shows a timed beacon: a fill image that counts up, and a vertical line that grows upward and
 * thins out near the end. init(time) must run before the first Update, because it stamps the start
 * time and fetches the child LineRenderer that Update uses. Start makes sure the destroy-effect
 * pool exists. When the time runs out, Update takes a pooled effect, places and scales it at the
 * beacon, and deactivates the beacon.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemBeacon : MonoBehaviour
{
    public Image fill;
    public PoolIds destroyEffect;
    public float DestroyEffectScale = 1f;

    float _time;
    float _startStamp;
    float _lineHeight;

    LineRenderer _lineRenderer;

    bool isPoolCreated = false;

    void Start()
    {
        // If no pool exists yet for destroyEffect, one is created with poolSize set to the spec's
        // initialPoolSize.
        if (!isPoolCreated) {
            PoolSpecs destroyEffectPoolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(destroyEffect);
            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(destroyEffectPoolSpecs)) {
                destroyEffectPoolSpecs.poolSize = destroyEffectPoolSpecs.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(destroyEffectPoolSpecs);
            }
            isPoolCreated = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The fill is the fraction of time elapsed. For example, with time 10 and 5 seconds gone,
        // the fill amount is 0.5.
        fill.fillAmount = (Time.time - _startStamp) / _time;
        if (Time.time - _startStamp > _time - 1)
        {
            // In the last second the width falls linearly from 0.1 to 0. For example, with time 10
            // and 9.5 seconds elapsed, the width is 0.5 * 0.1 = 0.05.
            float newWidth = (_time - (Time.time - _startStamp)) / 1 * 0.1f;

            _lineRenderer.startWidth = _lineRenderer.endWidth = newWidth;
        }

        // The effect is spawned only after Start has marked the pool as created.
        if (Time.time - _startStamp >= _time && isPoolCreated)
        {
            GameObject go = ListConfig<PoolSpecs, PoolIds>.getFromPool(destroyEffect);
            go.transform.position = this.transform.position;
            go.transform.localScale = new Vector3(DestroyEffectScale, DestroyEffectScale, DestroyEffectScale);
            gameObject.SetActive(false);
        }

        if (_lineHeight < 30)
        {
            // The line grows at 25 units per second, so it reaches height 30 after about 1.2
            // seconds.
            _lineHeight += Time.deltaTime * 25;
            _lineRenderer.SetPosition(1, new Vector3(0, _lineHeight, 0));
        } 
    }

    public void init(float time)
    {
        _startStamp = Time.time;
        _time = time;
        _lineHeight = 0;

        _lineRenderer = GetComponentInChildren<LineRenderer>();
        _lineRenderer.startWidth = _lineRenderer.endWidth = 0.1f;
        _lineRenderer.SetPosition(1, new Vector3(0, 0, 0));
    }


}
