/*
 * Dresses the selected character's three rigs with its attachment prefabs when the object wakes.
 * Awake looks up the CharacterSpecs for GameData's selected character id and passes them to
 * loadCharacter. For each attachment, loadCharacter searches the main root, the fail-screen root
 * and the live-events fail-screen root for a child matching the attachment's transform name, and
 * instantiates a copy of the prefab there. The three searches are independent, so a missing
 * transform in one rig only logs a warning and skips that rig.
 */
using UnityEngine;

public class CharacterLoader : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer mainSkinnedMeshRenderer;
    [SerializeField]
    private Transform transformForAttachments;
    [SerializeField]
    private SkinnedMeshRenderer failScreenMeshRenderer;
    [SerializeField]
    private Transform failScreenTransformForAttachments;
    [SerializeField]
    private SkinnedMeshRenderer liveEventsFailScreenMeshRenderer;
    [SerializeField]
    private Transform liveEventsFailScreenMeshTransformForAttachments;

    private void Awake()
    {
        // Runs in Awake, so the attachments are in place before any Start methods of the scene
        // run.
        loadCharacter(((CharacterSpecs)ListConfig<CharacterSpecs, CharacterIds>.getSpecs(GameData.Instance.getSelectedCharacterId())));
    }

    private void loadCharacter(CharacterSpecs characterSpecs)
    {
        for (int i = 0; i < characterSpecs.CharacterAttachments.Length; i++)
        {
            // First instantiate in headquarters and cutscenes weapon attachments
            Transform t = transformForAttachments.FindDeepChildContains(characterSpecs.CharacterAttachments[i].AttachTransformName);
            // A missing match logs the character id, prefab and transform name, then skips only
            // this rig for this attachment.
            if (t == null)
            {
                Debug.LogWarning("Character " + characterSpecs.id + " has wrong attachment transform name " +
                    "(" + characterSpecs.CharacterAttachments[i].Prefab + ", " + characterSpecs.CharacterAttachments[i].AttachTransformName + ".");
            }
            else
            {
                // Main-rig copies keep the prefab's own layer, unlike the two fail-screen copies
                // below.
                Instantiate(characterSpecs.CharacterAttachments[i].Prefab, t);
            }

            // Then instantiate in campaign failscreen weapon attachments
            t = failScreenTransformForAttachments.FindDeepChildContains(characterSpecs.CharacterAttachments[i].AttachTransformName);
            if (t == null)
            {
                Debug.LogWarning("Character " + characterSpecs.id + " has wrong attachment transform name " +
                    "(" + characterSpecs.CharacterAttachments[i].Prefab + ", " + characterSpecs.CharacterAttachments[i].AttachTransformName + ".");
            }
            else
            {
                GameObject attachmentInstance = Instantiate(characterSpecs.CharacterAttachments[i].Prefab, t);
                // Only the instance's root object is moved to the parent's layer; its children
                // keep the prefab's layers.
                attachmentInstance.layer = t.gameObject.layer;

                MeshRenderer meshRenderer = attachmentInstance.GetComponent<MeshRenderer>();
            }

            // Lastly instantiate in liveEvents failscreen weapon attachments
            t = liveEventsFailScreenMeshTransformForAttachments.FindDeepChildContains(characterSpecs.CharacterAttachments[i].AttachTransformName);
            if (t == null)
            {
                Debug.LogWarning("Character " + characterSpecs.id + " has wrong attachment transform name " +
                    "(" + characterSpecs.CharacterAttachments[i].Prefab + ", " + characterSpecs.CharacterAttachments[i].AttachTransformName + ".");
            }
            else
            {
                GameObject attachmentInstance = Instantiate(characterSpecs.CharacterAttachments[i].Prefab, t);
                attachmentInstance.layer = t.gameObject.layer;

                MeshRenderer meshRenderer = attachmentInstance.GetComponent<MeshRenderer>();
            }
        }
    }
}
