/*
 * Compares the device's system memory in megabytes against a minimum taken from the caller or,
 * when forced, from the serialized value, and fires OnInsufficientMemory if the device falls
 * short. The check runs only once unless CloseApplication resets it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;


public class DeviceMemoryVerification : MonoBehaviour
{
    #region Variables
    [Header("Main settings"), 
        SerializeField, 
        Range(500, 30000)] private int minimumMemoryRequirements;

    [SerializeField, Tooltip("If it's active memory requirements will be from variable even if SWRVE is active")] private bool forceMemoryRequirements;

    private int currentDeviceMemorySize;

    private bool isRequirementsMet;
    public bool IsRequirementsMet { get { return isRequirementsMet; } }

    private bool isRequirementCalculate = false;

    private static DeviceMemoryVerification instance;
    public static DeviceMemoryVerification Instance
    {
        get
        {
            if (!instance)
                instance = FindObjectOfType<DeviceMemoryVerification>();
            return instance;
        }
    }

    [SerializeField]
    private UnityEvent OnInsufficientMemory;



    #endregion

    /// <summary>
    /// Guarded by isRequirementCalculate, so calls after the first are ignored.
    /// </summary>
    public void CheckMemoryRequirementsForUserDevice(int memoryReqirementsFromSwrve)
    {
        if (!isRequirementCalculate)
        {
            isRequirementCalculate = true;

            CheckDeviceMemorySize();
            CalculateRequirements(memoryReqirementsFromSwrve);
        }
    }

    private void CalculateRequirements(int memoryReqirementsFromSwrve)
    {
 
        if (!forceMemoryRequirements)
        {
            // The passed value replaces the serialized minimum unless forceMemoryRequirements is
            // set.
            minimumMemoryRequirements = memoryReqirementsFromSwrve;
        }

        // Example: a 2048 minimum on a device reporting 1536 sets isRequirementsMet to false and
        // invokes the event; equal values pass.
        if (minimumMemoryRequirements > currentDeviceMemorySize)
        {
            isRequirementsMet = false;
            OnInsufficientMemory.Invoke();
            return;
        }

        isRequirementsMet = true;
    }

    private void CheckDeviceMemorySize()
    {
        currentDeviceMemorySize = SystemInfo.systemMemorySize;
    }

    public void CloseApplication()
    {
        isRequirementCalculate = false;
        Application.Quit();
    }
}
