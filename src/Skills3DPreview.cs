/*
 * Shows a 3D model for the selected skill by switching among pre-built child objects whose names
 * match skill names. The chosen model pops in with a scale tween. When an input rotator has been
 * supplied, the model is set as its target, and any ping-pong rotation on it is paused while
 * dragging. Skill3DModel wraps one model and caches its renderers and particle systems so their
 * material and active state can be changed together.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class Skill3DModel
{
    public Skill Skill;
    public GameObject Model;

    private Renderer[] renderers;
    private ParticleSystem[] particleSystems;
    
    /// <summary>
    /// Must run before SetMaterial or SetParticleSystemsActiveState, which use the arrays built
    /// here.
    /// </summary>
    public void Initialize()
    {
        List<Renderer> renderers = new List<Renderer>();
        
        // Collects both static and skinned mesh renderers so a single SetMaterial covers every
        // mesh type in the model.
        renderers.AddRange(Model.GetComponentsInChildren<MeshRenderer>());
        renderers.AddRange(Model.GetComponentsInChildren<SkinnedMeshRenderer>());

        this.renderers = renderers.ToArray();
        
        particleSystems = Model.GetComponentsInChildren<ParticleSystem>();
    }

    public void SetMaterial(Material material)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = material;
        }
    }

    public void SetParticleSystemsActiveState(bool state)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].gameObject.SetActive(state);
        }
    }
}

public class Skills3DPreview : MonoBehaviour
{
    private Material lockedMaterial;
    private Material unlockedMaterial;

    private ObjectInputRotator objectInputRotator;

    private Material _currentMaterial;

    protected virtual void Awake()
    {
        // The locked material is a new copy of the loaded one, so changes to it don't affect the
        // asset; the unlocked material is the loaded asset itself.
        lockedMaterial = new Material(Resources.Load("Models/Materials/DisabledMat") as Material);
        unlockedMaterial = Resources.Load("GlobalMatMenu") as Material;
    }

    public void SetSkill(Skill skill)
    {
        GameObject oldSkillObject = null;
        
        // Activates the child whose name equals the skill's name and deactivates all the rest; if
        // several match, the last one wins.
        for (int i = 0; i < transform.childCount; i++)
        {
            bool isSkill3DModel = transform.GetChild(i).name == skill.name;
            GameObject skillObject = transform.GetChild(i).gameObject;
            skillObject.SetActive(isSkill3DModel);
            
            if (isSkill3DModel)
            {
                oldSkillObject = skillObject;
            }
        }

        // If no child matches, every child is hidden and the current object stays the previous
        // one.
        if (oldSkillObject)
        {
            // Stops any running tween first so a quick change of skill restarts the pop from half
            // size instead of stacking tweens.
            oldSkillObject.transform.DOKill();
            oldSkillObject.transform.localScale = Vector3.one * 0.5f;
            oldSkillObject.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack).SetDelay(0.02f);
            currentGameObject = oldSkillObject;
            
            if (objectInputRotator)
            {
                objectInputRotator.setTarget(oldSkillObject);
                
                RotateObjectPingPong rotateObjectPingPong = oldSkillObject.GetComponent<RotateObjectPingPong>();
                if (rotateObjectPingPong)
                {
                    rotateObjectPingPong.ResetToInitialRotation();
                    // The rotator pauses the ping-pong rotation while dragging and resumes it when
                    // the drag ends.
                    objectInputRotator.ComponentToEnableOnDragEnd = rotateObjectPingPong;
                    objectInputRotator.ComponentToDisableOnDragStart = rotateObjectPingPong;
                }
            }
        }
    }

    public void SetInputRotator(ObjectInputRotator objectInputRotator)
    {
        this.objectInputRotator = objectInputRotator;
    }

    private GameObject currentGameObject;
    public GameObject GetCurrentGameObject()
    {
        return currentGameObject;
    }
}
