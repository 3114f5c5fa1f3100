/*
 * Places a camera relative to a followed transform every frame. Start sets a close intro offset,
 * and the SetCameraGameOffset coroutine eases it out to the game offset, after which Update keeps
 * a forward lead offset. Update builds the position from the look-at point, the x/y/z offsets,
 * random shake, a smoothed offset pushed off nearby limit segments, and zoom along the view
 * direction. The shake methods set `shaking`, and a realtime coroutine later clears it. Once the
 * player's HealthHandler reports death, the height sinks toward yEndOffset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraFollow : MonoBehaviour
{   

    public float xOffset;
    public float yOffset;
    public float yEndOffset;
    public float zOffset;
    public float forwardOffset;

    public float endRotPerSecond;
    public float endDescendPerSecond;
    public Transform player;
    public GameObject playerObject;
    bool isIntroFinished;
    /// <summary>
    /// Distance the limit logic keeps from a limit segment. It also serves as the cutoff in the
    /// apply check further down.
    /// </summary>
    float cameraLimitOffset = 5;

    /// <summary>
    /// Forward lead ahead of the player (player.forward * forwardOffset). It is taken once when the
    /// intro coroutine begins, then refreshed every frame after the intro.
    /// </summary>
    Vector3 _wantedOffset = new Vector3(0, 0, 0);
    /// <summary>
    /// Offset actually added to the camera position and aim. It is eased each frame toward either
    /// _wantedOffset or a pushed-off offset.
    /// </summary>
    Vector3 _limitedOffset = Vector3.zero;

    float _rotation;
    private const float INTRO_OFFSET_Y = 10;
    private const float GAME_OFFSET_Y = 17.5f;

    private const float INTRO_OFFSET_X = -4;
    private const float GAME_OFFSET_X = -12f;

    public float shaking;
    /// <summary>
    /// When set, shake strength fades with the player's squared distance from this point and
    /// reaches zero at 25 units.
    /// </summary>
    Vector3? _shakeOrigin;
    Coroutine _shakeRoutine;
    HealthHandler _playerHealth;

    /// <summary>
    /// Polyline points in the XZ plane, with Vector2.x as world x and Vector2.y as world z. Each
    /// consecutive pair forms one segment.
    /// </summary>
    private List<Vector2> _limits;
    private Vector2 _playerLastPos;
    
    private bool _lookAtPlayer;
    private Vector3 _lookAtPosition;

    private float _cameraZoom = 0f;
    
    // Start is called before the first frame update
    void Start()
    {
        // Both the orthographic size and the field of view are set, so the starting framing holds
        // whichever projection the Camera uses.
        GetComponent<Camera>().orthographicSize = 10;
        GetComponent<Camera>().fieldOfView = 32.5f;

        xOffset = INTRO_OFFSET_X;
        yOffset = INTRO_OFFSET_Y;

        // Start requires a HealthHandler on the player, because Update calls isDead on it every
        // frame.
        _playerHealth = player.gameObject.GetComponent<HealthHandler>();

        _rotation = 0;
        
        setLookAtPlayer();
        
        StartCoroutine(SetCameraGameOffset());
    }

    /// <summary>
    /// Every call replaces the pending stop timer, so the newest duration wins. A call without an
    /// origin also clears any earlier origin, making the shake full strength everywhere.
    /// </summary>
    public void shake(float time, float amount, Vector3? shakeOrigin)
    {
        _shakeOrigin = shakeOrigin;
        shaking = amount;
        
        if (_shakeRoutine != null)
        {
            StopCoroutine(_shakeRoutine);
        }
        _shakeRoutine = StartCoroutine(stopShaking(time));
    }

    public void shake(float time, float amount)
    {
        shake(time, amount, null);
    }

    /// <summary>
    /// This does not stop a running timer, so an earlier timer can still zero `shaking` before this
    /// delay ends.
    /// </summary>
    public void stopShake(float delay)
    {
        _shakeRoutine = StartCoroutine(stopShaking(delay));
    }

    IEnumerator stopShaking(float delay)
    {
        // Realtime wait, so the shake ends even while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(delay);
        shaking = 0;
    }

    /// <summary>
    /// Both steps grow by 0.8 per second and Mathf.Lerp clamps them to 1, so yOffset reaches
    /// exactly 17.5 after about 1.25 s and the loop ends. For example, after 0.625 s the step is
    /// 0.5, giving xOffset -8 and yOffset 13.75.
    /// </summary>
    public IEnumerator SetCameraGameOffset ()
    {
        yield return CoroutineUtils.Realtime.WaitFor500Ms;
        float stepX = 0;
        float stepY = 0;

        // During the intro the lead offset stays at this snapshot, because Update only refreshes
        // it once isIntroFinished is true.
        _wantedOffset = player.forward * forwardOffset;
        
        while (yOffset < GAME_OFFSET_Y)
        {
            yield return null;
            xOffset = Mathf.Lerp(INTRO_OFFSET_X, GAME_OFFSET_X, stepX);
            yOffset = Mathf.Lerp(INTRO_OFFSET_Y, GAME_OFFSET_Y, stepY);
            stepX += 0.8f * Time.deltaTime;
            stepY += 0.8f * Time.deltaTime;
        }
        
        yield return CoroutineUtils.Realtime.WaitFor500Ms;
        isIntroFinished = true;
    }
    
    // Update is called once per frame
    void Update()
    {
        // With a look-at position set, it acts as an offset from the player rather than as a world
        // point.
        Vector3 lookAt =
            _lookAtPlayer ? player.position : player.position + _lookAtPosition; 
            
        if (_playerHealth.isDead())
        {
            forwardOffset = 0;
            if (yOffset > yEndOffset)
            {
                // Sinks at twice endDescendPerSecond until it is no longer above yEndOffset. The
                // last frame can step slightly below it.
                yOffset -= Time.deltaTime * endDescendPerSecond * 2;
            }

            _rotation += Time.deltaTime * endRotPerSecond * 2;
        }
        
        var shake = shaking;

        if (_shakeOrigin.HasValue)
        {
            var diff = player.transform.position - _shakeOrigin.Value;
            var sqrMagnitude = diff.sqrMagnitude;

            // Example: an origin 15 units away gives 225 / 625 = 0.36, so shake is scaled by 0.64.
            // At 25 units or more it is 0.
            shake *= Mathf.Max((1 - sqrMagnitude / (25f * 25f)), 0);
        }

        // Near-paused time disables shake entirely.
        if (Time.timeScale <= 0.1f)
            shake = 0;

        // Each axis gets its own random value in [-shake, shake]. Height is not shaken.
        float wantedPositionX = lookAt.x + xOffset + UnityEngine.Random.Range(-shake, shake);
        float wantedPositionZ = lookAt.z + zOffset + UnityEngine.Random.Range(-shake, shake);

        if (isIntroFinished)
            _wantedOffset = player.forward * forwardOffset;



        // The lead point (look-at plus lead offset) is the point tested against the limits, while
        // currentPlayerPos is the unshifted look-at point.
        var playerPosition = new Vector2(lookAt.x + _wantedOffset.x, lookAt.z + _wantedOffset.z);
        var closestPoint = Vector2.zero;
        var pointIndex = -1;
        var distance = float.MaxValue;

        var currentPlayerPos = new Vector2(lookAt.x, lookAt.z);

        if (_limits != null)
        {
            // The loop starts at 1 because segment i runs from point i-1 to point i. Only segments
            // whose point i lies within 10 units of the lead point are tested. With fewer than two
            // points, nothing is found.
            for (var i = 1; i < _limits.Count; i++)
            {
                if (Vector2.Distance(playerPosition, _limits[i]) > 10f)
                {
                    continue;
                }

                var a = new Vector3(playerPosition.x, 0, playerPosition.y);
                var b = new Vector3(_limits[i].x, 0, _limits[i].y);
                var c = new Vector3(_limits[i - 1].x, 0, _limits[i - 1].y);

                var point = ClosestPointOnLine(b, c, a);

                var p = new Vector2(point.x, point.z);
                var dist = Vector2.Distance(p, playerPosition);
                // Keeps the segment whose clamped closest point is nearest the lead point.
                if (distance > dist)
                {
                    closestPoint = p;
                    distance = dist;
                    pointIndex = i;
                }
            }
        }

        if (pointIndex != -1)
        {
            Vector2 wantedPos;
            var perpOffsetDir = (playerPosition - closestPoint).normalized;
            // A negative dot means the look-at point and the lead point lie on opposite sides of
            // closestPoint. Both branches then aim the candidate point a at cameraLimitOffset from
            // the segment on the look-at side. Example with limit 5 and distance 2 on the same
            // side: wantedPos is dir*3, so a = closestPoint + dir*5.
            if (Vector2.Dot(closestPoint - currentPlayerPos, closestPoint - playerPosition) < 0)
            {
                wantedPos = perpOffsetDir * (cameraLimitOffset + distance) * -1;   
            }
            else
            {
                wantedPos = perpOffsetDir * (cameraLimitOffset - distance);
            }
            
            var a = new Vector3(playerPosition.x + wantedPos.x, _wantedOffset.y, playerPosition.y + wantedPos.y);
            // The push applies only when the candidate is within cameraLimitOffset of lookAt and
            // the lead point is nearer the segment than cameraLimitOffset. Otherwise
            // _limitedOffset holds still this frame.
            if (Vector3.Distance(a, lookAt) < cameraLimitOffset && cameraLimitOffset > distance)
            {
                var offset = new Vector3(wantedPos.x, _wantedOffset.y, wantedPos.y);
                // The step is 2*dt times the remaining distance, so each frame covers about 2*dt
                // of the gap, an exponential approach. At 60 fps that is roughly 3.3% per frame.
                _limitedOffset = Vector3.MoveTowards(_limitedOffset, offset, 2 * Time.smoothDeltaTime * Vector3.Distance(_limitedOffset, offset));
            }
        }
        else
        {
            //back to normal
            _limitedOffset = Vector3.MoveTowards(_limitedOffset, _wantedOffset, 2 * Time.smoothDeltaTime * Vector3.Distance(_limitedOffset, _wantedOffset));
        }
        
        _playerLastPos = Utils.v3To2(lookAt);
        
        
        // Height is yOffset above the look-at point. Shake and the limited offset act only on x
        // and z.
        transform.position =
            new Vector3(wantedPositionX + _limitedOffset.x, lookAt.y + yOffset, wantedPositionZ + _limitedOffset.z);
        // The aim point leaves out the shake terms, so shake moves the camera while the aim target
        // stays steady.
        Vector3 dir = new Vector3(lookAt.x + _limitedOffset.x, lookAt.y, lookAt.z + _limitedOffset.z);
        transform.LookAt(dir);
        // Applied after LookAt, so zoom slides the camera along its view axis. Positive values
        // move it toward the target.
        transform.position += transform.forward * _cameraZoom;
    }

    /// <summary>
    /// Projects vPoint onto the segment and clamps to the endpoints. If vStart equals vEnd, the
    /// normalized direction is zero, the projection is 0, and vStart is returned.
    /// </summary>
    public static Vector3 ClosestPointOnLine(Vector3 vStart, Vector3 vEnd, Vector3 vPoint)
    {
        var vVector1 = vPoint - vStart;
        var vVector2 = (vEnd - vStart).normalized;

        var d = Vector3.Distance(vStart, vEnd);
        var distance = Vector3.Dot(vVector2, vVector1);

        if (distance <= 0)
        {
            return vStart;
        }

        if (distance >= d)
        {
            return vEnd;
        }

        var vVector3 = vVector2 * distance;

        var vPoint2 = vStart + vVector3;

        return vPoint2;
    }

    /// <summary>
    /// Same clamped projection in 2D using a parameter t in [0,1]. For s1 (0,0), s2 (4,0) and p
    /// (6,3), t clamps to 1 and the result is s2. A zero-length segment returns s1.
    /// </summary>
    private Vector2 getPointOnSegment(Vector2 s1, Vector2 s2, Vector2 p)
    {
        var l2 = (s1 - s2).sqrMagnitude;
        if (l2 == 0) return s1;
        var t = Mathf.Max(0, Mathf.Min(1, Vector2.Dot(p - s1, s2 - s1) / l2));
        return s1 + t * (s2 - s1);
    }

    public void setCameraZoom(float zoom)
    {
        _cameraZoom = zoom;
    }
    
    public void setLookAtPlayer()
    {
        _lookAtPlayer = true;
    }

    /// <summary>
    /// Switches the look-at to the player position plus this offset.
    /// </summary>
    public void setLookAtPosition(Vector3 position)
    {
        _lookAtPlayer = false;
        _lookAtPosition = position;
    }
}
