/*
 * LateUpdate rebuilds the position each frame. It first removes last frame's shake offset, then
 * moves toward a shown point while one is timed, or else eases toward the follow goal. Finally it
 * adds a fresh shake offset and eases the orthographic size. Shake, ShowPoint and
 * LerpOrthographicSize only set fields that LateUpdate reads, so their effect starts on the next
 * late update.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

// The dungeon camera: follows the local player (or a custom target), shakes, zooms, shows points of interest.
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// The last camera to wake. OnDestroy clears it only if it still points here.
    /// </summary>
    public static CameraController Instance;

    public Camera cam;
    public bool controled = true;
    public Transform customTarget;

    [Header("Settings")]
    [Range(0.2f, 1f)]
    public float smooth = 0.5f;
    public bool smartCamera = true;
    public float smartOffset = 1f;
    public bool shake = true;

    [Header("Offsets")]
    public Vector2 minPosition = Vector2.zero;
    public bool useBossArenaOffset;
    public float bossArenaOffset = 0.35f;
    public bool dialogueOffset;
    public Vector2 dialogueOffsetValue = new Vector2(0f, -1.5f);

    [Header("Effects")]
    public BlurOptimized blur;
    public BloomOptimized brigtness;

    /// <summary>
    /// The offset added last frame. It is taken back out before moving, so shakes never build up in
    /// the position.
    /// </summary>
    float shakeEnd;
    float shakeStr;
    Vector3 shakeOffset;
    float targetSize;
    float sizeSpeed;
    Vector3 showPoint;
    float showSpeed;
    float showUntil;

    void Awake()
    {
        Instance = this;
        if (!cam)
        {
            cam = GetComponent<Camera>();
        }
        if (cam)
        {
            targetSize = cam.orthographicSize;
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void LateUpdate()
    {
        Vector3 pos = transform.position - shakeOffset;
        shakeOffset = Vector3.zero;

        // A shown point uses unscaled time, so it still plays while the game is paused, and it
        // overrides following. showSpeed is the Lerp share per frame: 0.1 closes a tenth of the
        // gap each frame.
        if (Time.unscaledTime < showUntil)
        {
            pos = Vector3.Lerp(pos, showPoint, showSpeed);
        }
        else if (controled)
        {
            Transform target = customTarget;
            if (!target && GameManager.Instance && GameManager.Instance.Player_Mine())
            {
                target = GameManager.Instance.Player_Mine().transform;
            }
            if (target)
            {
                Vector3 goal = target.position;
                if (smartCamera && !customTarget)
                {
                    // Looks ahead along the target's facing, but not for a custom target.
                    goal += target.right * smartOffset;
                }
                if (useBossArenaOffset && BossAI.InstanceOnFloor && BossAI.InstanceOnFloor.gameObject.activeInHierarchy)
                {
                    // Pulls the goal toward the boss: 0.35 moves it 35% of the way from the player
                    // to the boss.
                    goal = Vector3.Lerp(goal, BossAI.InstanceOnFloor.transform.position, bossArenaOffset);
                }
                if (dialogueOffset)
                {
                    goal += (Vector3)dialogueOffsetValue;
                }
                // minPosition is only a lower bound, on each axis.
                goal.x = Mathf.Max(goal.x, minPosition.x);
                goal.y = Mathf.Max(goal.y, minPosition.y);
                goal.z = pos.z;
                // The share per frame is smooth * 10 * deltaTime: 0.5 at 60 fps is about 0.083.
                pos = Vector3.Lerp(pos, goal, Mathf.Clamp01(smooth * 10f * Time.deltaTime));
            }
        }

        if (shake && Time.time < shakeEnd)
        {
            shakeOffset = (Vector3)(Random.insideUnitCircle * shakeStr * 0.3f);
        }
        transform.position = pos + shakeOffset;

        if (cam && sizeSpeed > 0f)
        {
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetSize, sizeSpeed);
        }
    }

    public void Shake(float time, float str, bool ignoreControlled = false)
    {
        if (!shake || (!controled && !ignoreControlled))
        {
            return;
        }
        // A finished shake's strength is reset so it doesn't hold an old peak. Overlapping shakes
        // keep the later end and the stronger strength.
        if (Time.time >= shakeEnd)
        {
            shakeStr = 0f;
        }
        shakeEnd = Mathf.Max(shakeEnd, Time.time + time);
        shakeStr = Mathf.Max(shakeStr, str);
    }

    public void Stop()
    {
        shakeEnd = 0f;
        shakeStr = 0f;
        transform.position -= shakeOffset;
        shakeOffset = Vector3.zero;
    }

    public void SetOrthographicSize(float size)
    {
        targetSize = size;
        // Zero speed stops LateUpdate's easing, so the set size holds.
        sizeSpeed = 0f;
        if (cam)
        {
            cam.orthographicSize = size;
        }
    }

    public void LerpOrthographicSize(float size, float speed)
    {
        targetSize = size;
        sizeSpeed = speed;
    }

    public void ShowPoint(Vector3 point, float speed, float time)
    {
        showPoint = point;
        showSpeed = speed;
        showUntil = Time.unscaledTime + time;
    }
}
