/*
 * Sets up the 3D skill preview: it creates the preview prefab under SkillsParent and points the
 * camera at the render texture on enable. It forwards skill changes to the preview and tints a
 * circle sprite with the skill's rarity colour. It also emits a burst from the listed particle
 * systems when the skill changes.
 */
using UnityEngine;

public class Skills3DPreviewManager : MonoBehaviour
{
    public Transform SkillsParent;
    public GameObject Skills3DPrefab;
    
    public Skills3DPreview Skills3DPreview;
    public RenderTexture mainTexture;
    public Camera myCamera;
    public ParticleSystem[] ParticleSystems;
    public ParticleSystem EquipParticleSystem;
    public SpriteRenderer CircleSprite;
    
    public void Awake()
    {
        GameObject skills3DPreviewPrefab = Instantiate(Skills3DPrefab, SkillsParent);
        skills3DPreviewPrefab.transform.localPosition = Vector3.zero;
        Skills3DPreview = skills3DPreviewPrefab.GetComponent<Skills3DPreview>();
    }

    public void OnEnable()
    {
        // Rebound on every enable so the camera renders into the UI texture again after being
        // reactivated.
        myCamera.targetTexture = mainTexture;
    }

    public void ActivateSkillChangedEffect()
    {
        for (int i = 0; i < ParticleSystems.Length; i++)
        {
            // Emits 25 particles from each listed system.
            ParticleSystems[i].Emit(25);
        }
    }

    public void SetSkill(Skill skill)
    {
        Skills3DPreview.SetSkill(skill);
        RaritySpecs rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(skill.UpgradePrices);
        CircleSprite.color = rarity.MediumColour;
    }
}
