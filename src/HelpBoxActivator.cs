/*
 * Activates the assigned help box object, then calls Show to play its pop-in.
 */
using UnityEngine;

public class HelpBoxActivator : MonoBehaviour
{
    [SerializeField] private HelpBoxHandler helpBoxHandler;

    public void Activate()
    {
        helpBoxHandler.gameObject.SetActive(true);
        helpBoxHandler.Show();
    }
}
