using UnityEngine;

/// <summary>
/// used to play the mainmenu panel animations
/// </summary>
public class MainMenuCharacterPanel : MonoBehaviour
{
    private Animator animator;

    /// <summary>
    /// The Animator is fetched in Start, so calling showSkills or hideSkills before Start throws.
    /// </summary>
    void Start()
    {
        animator = GetComponent<Animator>();
        animator.enabled = true;
    }
    public void showSkills()
    {
        // Play jumps straight to the named state; the name must match a state in the controller.
        animator.Play("show_skill_selection");
    }

    public void hideSkills()
    {
        animator.Play("hide_skill_selection");
    }
}
