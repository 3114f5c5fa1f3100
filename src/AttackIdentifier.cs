/*
 * A component that only stores one Skill reference and has no behaviour.
 */
using UnityEngine;

public class AttackIdentifier : MonoBehaviour
{
    public Skill AttackSkillId;
}
