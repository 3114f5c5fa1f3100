/*
 * Prepares the player when a level starts and stores the spawn point's pose. Awake either hands
 * the entrance to ParachuteLandingAnimationHandler or grounds the player in place, moves the
 * action-shot camera aside, shrinks the health bar and disables the player. After 2 s it turns off
 * the spawn camera and enables the player again. SerializeEntityObject and DeserializeEntityObject
 * use the same fixed 25-byte layout, taken from the first child's transform.
 */
using System;
using System.Collections;
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class PlayerSpawnerEntity : MonoBehaviour, IEntity
{
    private static readonly int IsGrounded = Animator.StringToHash("isGrounded");
    
    [SerializeField] public bool parachuteAnimation;

    private void Awake()
    {
        var playerControllerGameObject = LevelController.Instance.player;
        if (shouldPlayParachuteAnimation())
        {
            playerControllerGameObject.AddComponent<ParachuteLandingAnimationHandler>();
            GetComponentInChildren<CinemachineVirtualCamera>().enabled = false;
        }
        else
        {
            var animator = playerControllerGameObject.GetComponent<Animator>();
            // Keeps the animator updating even when the player is not rendered.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(groundPlayer(animator));
            
            // set position of the camera in case the player does not move and the action shot camera was still executed
            var cameraGameObject = LevelController.Instance.actionShotCamera;
            // Places the camera 15 units behind the player on x and z, with its height unchanged.
            cameraGameObject.transform.position = new Vector3(playerControllerGameObject.transform.position.x - 15, cameraGameObject.transform.position.y, playerControllerGameObject.transform.position.z - 15);
            cameraGameObject.SetActive(false);

            HealthHandler playerHealthHandler = playerControllerGameObject.GetComponent<HealthHandler>();
            if (playerHealthHandler.healthBarRoot)
                playerHealthHandler.healthBarRoot.transform.DOScale(0.1F, 1F).SetEase(Ease.OutExpo);
        
            // The player stays disabled until disableCinemachineCameraCoroutine enables it 2 s
            // later.
            LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer();
            StartCoroutine(disableCinemachineCameraCoroutine());
        }
    }

    public byte[] SerializeEntityObject()
    {
        // Six 4-byte floats plus one bool byte gives 25 bytes: position at offsets 0 to 8, Euler
        // angles at 12 to 20, flag at 24.
        byte[] val = new byte[sizeof(float) * 6 + sizeof(bool)];

        Transform trans = transform.GetChild(0);

        Vector3 pos = trans.position;
        Vector3 rot = trans.eulerAngles;

        // BitConverter uses the machine's byte order, so the data is read back correctly only on
        // machines with the same order.
        Array.Copy(BitConverter.GetBytes(pos.x), 0, val, 0, sizeof(float));
        Array.Copy(BitConverter.GetBytes(pos.y), 0, val, sizeof(float), sizeof(float));
        Array.Copy(BitConverter.GetBytes(pos.z), 0, val, sizeof(float) * 2, sizeof(float));

        Array.Copy(BitConverter.GetBytes(rot.x), 0, val, sizeof(float) * 3, sizeof(float));
        Array.Copy(BitConverter.GetBytes(rot.y), 0, val, sizeof(float) * 4, sizeof(float));
        Array.Copy(BitConverter.GetBytes(rot.z), 0, val, sizeof(float) * 5, sizeof(float));

        val[sizeof(float) * 6] = Convert.ToByte(parachuteAnimation);

        return val;
    }

    public void DeserializeEntityObject(byte[] serializedData)
    {
        Transform trans = transform.GetChild(0);

        // Expects the layout written by SerializeEntityObject, so the array needs at least 25
        // bytes.
        Vector3 pos = new Vector3(BitConverter.ToSingle(serializedData, 0), BitConverter.ToSingle(serializedData, sizeof(float)),
            BitConverter.ToSingle(serializedData, sizeof(float) * 2));
        Vector3 rot = new Vector3(BitConverter.ToSingle(serializedData, sizeof(float) * 3), BitConverter.ToSingle(serializedData, sizeof(float) * 4),
            BitConverter.ToSingle(serializedData, sizeof(float) * 5));

        trans.position = pos;
        trans.eulerAngles = rot;

        // Any nonzero byte reads as true.
        parachuteAnimation = Convert.ToBoolean(serializedData[sizeof(float) * 6]);
    }
    
    private IEnumerator disableCinemachineCameraCoroutine() {
        yield return CoroutineUtils.General.WaitFor2000Ms;
        GetComponentInChildren<CinemachineVirtualCamera>().enabled = false;
        LevelController.Instance.player.GetComponent<PlayerController>().enablePlayer();
    }

    bool shouldPlayParachuteAnimation()
    {
        return parachuteAnimation;
    }

    private static IEnumerator groundPlayer(Animator animator)
    {
        // Waits to the end of the frame so that the grounded flag is set after this frame's
        // animator update.
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        animator.SetBool(IsGrounded, true);
    }
}
