/*
 * Draws a ring of line points around the object. The ring widens and takes the active color while
 * the living player or a living ghost stands inside, and fades back when they leave if
 * canBeDeactivated allows. Update finds the player lazily and checks presence only while the line
 * renderer is on. After Shrink it moves Radius toward the target, rebuilding the points and
 * disabling the circle at zero. Activate and deactivate share one tween target, so each cancels
 * the other and continues from the current value.
 */
using DG.Tweening;
using UnityEngine;

public class ObjectiveCircle : MonoBehaviour {

    public float Radius = 6f;
    private float _effectHeight = 2f;
    public bool canBeDeactivated = true;
    
    private GameObject _player;
    private HealthHandler _playerHealthHandler;

    private float _shrinkingSpeed = 5f;
    
    private Vector3[] _positions;
    private LineRenderer _lineRenderer;
    private int _numberOfSegments;
    private bool _isShrinking;
    
    private Color _activeCircleColor = new Color(1.0f, 1, 1, 0.6f);
    private Color _inactiveCircleColor;
    private bool _isActive;
    private float _currentLineAnimationValue;
    private float _lineAnimationTime = .5f;
    
    private float _targetRadius;

    void Awake () {
        _lineRenderer = GetComponent<LineRenderer>();
    }

    protected virtual void Start () {
        // The segment count grows with the radius: Radius 6 gives 70 segments and 71 points, the
        // last repeating the first to close the ring. Later radius changes keep this count.
        _numberOfSegments = 10 * Mathf.FloorToInt(Radius) + 10;
        _positions = new Vector3[_numberOfSegments + 1];
        for (int i = 0; i <= _numberOfSegments; i++)
        {
            // Each point is transform.forward rotated about world up, scaled by Radius and lifted
            // by _effectHeight / 8, which is 0.25.
            Vector3 pos = Quaternion.AngleAxis(360.0f * ((float)i / _numberOfSegments), Vector3.up) * transform.forward * Radius + (Vector3.up * _effectHeight / 8);
            _positions[i] = pos;
        }
        _lineRenderer.positionCount = _numberOfSegments + 1;
        _lineRenderer.SetPositions(_positions);
        // The renderer's start color at this point becomes the inactive color that the animation
        // fades back to.
        _inactiveCircleColor = _lineRenderer.startColor;
    }
    
    /// <summary>
    /// Compares squared distances to avoid square roots. The distance is full 3D, so height
    /// differences count as well.
    /// </summary>
    private bool isPlayerInCircle(float radius) {
        if (_player == null)
            return false;

        float radiusSquared = radius * radius;

        if (!_playerHealthHandler.isDead()) {
            if ((_player.transform.position - transform.position).sqrMagnitude <= radiusSquared) {
                return true;
            }
        }

        if (GhostController.Instance) {
            var ghosthunterGhosts = GhostController.Instance.getSpawnedGhosts();

            for (int i = 0; i < ghosthunterGhosts.Count; ++i) {
                var healthHandler = ghosthunterGhosts[i].GetComponent<HealthHandler>();
                if (!healthHandler.isDead()) {
                    if ((ghosthunterGhosts[i].transform.position - transform.position).sqrMagnitude <= radiusSquared) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    protected virtual void Update () {
        if (_player == null
            || _playerHealthHandler == null) {
            _player = LevelController.Instance.player;
            if (_player) {
                _playerHealthHandler = _player.GetComponent<HealthHandler>();
            }
        }
        
        if(_lineRenderer.enabled) { 
            if (isPlayerInCircle(Radius)) {
                if (!_isActive) {
                    Activate();
                }
            } else if (_isActive && canBeDeactivated) { 
                deactivate();
            }
        }
        if (_isShrinking) {
            // Each frame Radius moves toward _targetRadius at 5 units per second, with the points
            // rebuilt each time. Reaching 0 or below disables the circle, which also stops Update.
            if (Radius >= _targetRadius) {
                Radius -= _shrinkingSpeed * Time.deltaTime;
                calculateCirclePoints();
                _lineRenderer.SetPositions(_positions);
                }
            if (Radius <= 0) {
                SetEnableCircle(false);
            }
            if (Radius < _targetRadius) {
                Radius += _shrinkingSpeed * Time.deltaTime;
                calculateCirclePoints();
                _lineRenderer.SetPositions(_positions);
                }
        }
    }

    /// <summary>
    /// Disabling the component stops Update too, so no presence checks or shrinking happen until it
    /// is enabled again.
    /// </summary>
    public void SetEnableCircle(bool enable)
    {
        _lineRenderer.enabled = enable;
        enabled = enable;
    }

    private void deactivate() {
        _isActive = false;
        // Both tweens target the transform, so DOKill stops whichever is running. Starting from
        // _currentLineAnimationValue lets a reversal continue smoothly over 0.5 s.
        transform.DOKill();
        DOTween.To(updateLineRendererAnimation, _currentLineAnimationValue, 0.0f, _lineAnimationTime)
            .SetEase(Ease.OutExpo).SetTarget(transform);
    }

    public void ChangeToCanBeDeactivate() {
        canBeDeactivated = true;
        // Deactivates at once if the ring is lit and nobody is inside.
        if (_isActive && canBeDeactivated && !isPlayerInCircle(Radius)) {        
            deactivate();
        }
    }

    public void Activate() {
        _isActive = true;
        transform.DOKill();
        DOTween.To(updateLineRendererAnimation, _currentLineAnimationValue, 1.0f, _lineAnimationTime)
            .SetEase(Ease.OutExpo).SetTarget(transform);
    }

    /// <summary>
    /// A value of 0 gives width 0.1 and the inactive color, 1 gives 0.2 and the active color, and
    /// 0.5 gives 0.15 and the midpoint color.
    /// </summary>
    protected void updateLineRendererAnimation(float value) {
        _currentLineAnimationValue = value;
        _lineRenderer.startWidth = _lineRenderer.endWidth = Mathf.Lerp(0.1f, 0.2f, value);
        _lineRenderer.startColor = _lineRenderer.endColor = Color.Lerp(_inactiveCircleColor, _activeCircleColor, value);
    }

    private void calculateCirclePoints() {
        for (int i = 0; i <= _numberOfSegments; i++) {
            Vector3 pos = Quaternion.AngleAxis(360.0f * ((float) i / _numberOfSegments), Vector3.up) *
                          transform.forward * Radius + (Vector3.up * _effectHeight / 8);
            _positions[i] = pos;
        }

    }
    
    public void SetActiveColor(Color activeColor) {
        _activeCircleColor = activeColor;
    }

    /// <summary>
    /// The default target of 0 shrinks the ring until it disables itself. A target above the
    /// current radius makes it grow instead.
    /// </summary>
    public void Shrink(float radius = 0.0f) {
        _isShrinking = true;
        _targetRadius = radius;
    }

    public bool isActivated() {
        return _isActive;
    }

    public GameObject GetPlayer() {
        return _player;
    }
}
