/*
 * A capture area whose angle, radius, camera pose and lens are loaded from an EscapeFromMapData
 * set by DeserializeEntityObject, which therefore has to run before objectiveAwake. When the area
 * starts shrinking, the objective's camera is switched on and the player is steered for 5 s,
 * turning from the direction toward the area center to the escape direction. SerializeEntityObject
 * writes the same fields back from the live scene using Odin's binary format, so the two methods
 * round-trip the settings. EscapeFromMapEndCallback ends the objective and tells the
 * MissionController that evacuation started.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

public class EscapeFromMapObjective : CaptureArea, IEntity
{
    [SerializeField]
    [Range(0, 359)]
    private float escapeAngle;

    [SerializeField] 
    private GameObject cameraGameObject;

    private TapToMove tapToMove;

    private Vector3 directionVector;

    private EscapeFromMapData escapeFromMapData;
    
    protected override void objectiveAwake()
    {
        // These assignments come before base.objectiveAwake so the base sees the loaded
        // AreaRadius.
        escapeAngle = escapeFromMapData.EscapeAngle;
        areaSpecificData.AreaRadius = escapeFromMapData.AreaRadius;
        cameraGameObject.transform.position = escapeFromMapData.CameraPosition;
        cameraGameObject.transform.rotation = Quaternion.Euler(escapeFromMapData.CameraRotation);
        CinemachineVirtualCamera virtualCamera = cameraGameObject.GetComponentInChildren<CinemachineVirtualCamera>();
        virtualCamera.m_Lens.FieldOfView = escapeFromMapData.CameraFieldOfView;
        virtualCamera.m_Lens.NearClipPlane = escapeFromMapData.CameraNearClipPlane;
        virtualCamera.m_Lens.FarClipPlane = escapeFromMapData.CameraFarClipPlane;
        base.objectiveAwake();
        tapToMove = LevelController.Instance.player.GetComponent<TapToMove>();
        // Forward rotated about the up axis by escapeAngle; for example, 90 degrees gives +X and
        // 180 gives -Z.
        directionVector = Quaternion.AngleAxis(escapeAngle, Vector3.up) * Vector3.forward;
    }

    public void EscapeFromMapEndCallback()
    {
        // The objective is marked inactive before the controller is told of the status change and
        // evacuation, then the standard end callback runs.
        IsObjectiveActive = false;
        MissionController.Instance.NoticeStatusChanges();
        MissionController.Instance.NoticeEvacuationStarted();
        StandardEndObjectiveCallback();
    }

    protected override void onShrinkStarted()
    {
        base.onShrinkStarted();
        cameraGameObject.SetActive(true);
        StartCoroutine(moveContinously(5));
    }
    
    private IEnumerator moveContinously(float howLong)
    {
        float timer = 0;
        Transform player = LevelController.Instance.player.transform;
        Vector3 playerToCenterVector = transform.position - player.position;
        // howLong counts down each frame while timer counts up, so the loop runs for the given
        // number of seconds.
        while(howLong > 0)
        {
            timer += Time.deltaTime;
            // The direction toward the center is taken once at the start; the blend reaches the
            // escape direction after 2.15 s and stays there, for example halfway at about 1.08 s.
            Vector3 vector3 = Vector3.Lerp(playerToCenterVector.normalized, directionVector.normalized, timer / 2.15f);
            tapToMove.Move(vector3);
            howLong -= Time.deltaTime;
            yield return null;
        }
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        Vector3 center = transform.position;
        Vector3 dirVector = Quaternion.AngleAxis(escapeAngle, Vector3.up) * Vector3.forward;
        Gizmos.color = Color.green;
        // Draws the escape direction in the editor as a green line one unit above the center, as
        // long as the area radius.
        Gizmos.DrawLine(center + Vector3.up, center + Vector3.up + dirVector.normalized * areaSpecificData.AreaRadius);
    }

    public byte[] SerializeEntityObject()
    {
        CinemachineVirtualCamera virtualCamera = cameraGameObject.GetComponentInChildren<CinemachineVirtualCamera>();
        EscapeFromMapData dataToSave = new EscapeFromMapData
        {
            AreaRadius = areaSpecificData.AreaRadius,
            CameraPosition = cameraGameObject.transform.position,
            CameraRotation = cameraGameObject.transform.rotation.eulerAngles,
            EscapeAngle = escapeAngle,
            CameraFarClipPlane = virtualCamera.m_Lens.FarClipPlane,
            CameraNearClipPlane =  virtualCamera.m_Lens.NearClipPlane,
            CameraFieldOfView = virtualCamera.m_Lens.FieldOfView
        };
        // Odin's SerializationUtility in binary format; DeserializeEntityObject reads the same
        // format back.
        return Sirenix.Serialization.SerializationUtility.SerializeValue(dataToSave, Sirenix.Serialization.DataFormat.Binary);
    }

    public void DeserializeEntityObject(byte[] serializedData)
    {
        escapeFromMapData = Sirenix.Serialization.SerializationUtility.DeserializeValue<EscapeFromMapData>(serializedData, Sirenix.Serialization.DataFormat.Binary);
    }
}
