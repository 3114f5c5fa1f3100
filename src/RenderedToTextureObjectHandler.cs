/*
 * Loads an offer prefab from Resources, instantiates it under RenderedObjectsParent and shows its
 * camera output in TargetRawImage. ShowOfferObject and OnEnable call Show, which cancels any
 * running load and starts OfferObjectAsyncLoadCoroutine on GameData's instance, so the load
 * outlives this object's disable. currentlyRenderedObjectPath is the token for the load in
 * progress: Show sets it, OnDisable clears it, and the coroutine drops its result when the token
 * no longer matches. ObjectPathToLoad keeps the pending request until a load finishes with an
 * active object.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RenderedToTextureObjectHandler : MonoBehaviour
{
    public GameObject RenderedObjectsParent;
    public Vector3 RenderedObjectPosition;
    public RawImage TargetRawImage;
    public bool DestroyRenderedObjectOnDisable;
    public Action<GameObject> OnOfferObjectAsyncLoadingCompleted;
    public bool IsOnPopup;
    public RenderTexture ForcedRenderTexture;

    GameObject renderedObject;
    string currentlyRenderedObjectPath = "";
    string ObjectPathToLoad = "";
    string NotFullyLoadedObjectPath = "";

    const string renderedObjectsPath = "Prefabs/Offers/";
    ResourceRequest AsyncLoadedObj;

    bool ShowTriggered;
    Coroutine loadAssetCoroutine;

    public void OnEnable()
    {
        // A request that has not finished is retried on re-enable, except on popups, which only
        // load through ShowOfferObject.
        if (ObjectPathToLoad != string.Empty && !IsOnPopup)
        {
            Show();
        }

        // Objects that OnDisable only hid are shown again.
        if (renderedObject != null && !renderedObject.activeInHierarchy)
        {
            renderedObject.SetActive(true);
        }
    }

    public void ShowOfferObject(string objectPath)
    {
        // An empty path is ignored and leaves any current object in place.
        if (objectPath != string.Empty)
        {
            ObjectPathToLoad = objectPath;
            if (renderedObject != null)
            {
                currentlyRenderedObjectPath = "";
                Destroy(renderedObject);
            }
            Show();
        }
    }

    void Show()
    {
        if (loadAssetCoroutine != null)
        {
            // The coroutine runs on GameData, so it has to be stopped there, and any half-loaded
            // object from it is destroyed.
            GameData.Instance.StopCoroutine(loadAssetCoroutine);
            loadAssetCoroutine = null;
            if (renderedObject != null)
            {
                currentlyRenderedObjectPath = "";
                Destroy(renderedObject);
            }
        }

        if (loadAssetCoroutine == null)
        {
            currentlyRenderedObjectPath = ObjectPathToLoad;
            // The raw image stays hidden until the load finishes.
            TargetRawImage.gameObject.SetActive(false);
            loadAssetCoroutine = GameData.Instance.StartCoroutine(OfferObjectAsyncLoadCoroutine(ObjectPathToLoad));
        }
    }
    IEnumerator OfferObjectAsyncLoadCoroutine(string objectPath)
    {

        if (IsOnPopup)
        {
            yield return CoroutineUtils.General.WaitFor300Ms;
        }

        
        AsyncLoadedObj = Resources.LoadAsync(renderedObjectsPath + objectPath);

        while (!AsyncLoadedObj.isDone)
        {
            yield return null;
        }
        try
        {
            // Another request or a disable changed the token during loading, so this result is
            // dropped.
            if (currentlyRenderedObjectPath != objectPath)
            {
                yield break;
            }

            renderedObject = Instantiate((GameObject)AsyncLoadedObj.asset, RenderedObjectPosition, Quaternion.identity, RenderedObjectsParent.transform);
        }
        catch(Exception)
        {

        }

        TargetRawImage.gameObject.SetActive(true);
        // If async instantiation failed or threw, the prefab is loaded synchronously instead,
        // still checking the token first.
        if (renderedObject == null)
        {
            if (currentlyRenderedObjectPath != objectPath)
            {
                yield break;
            }

            renderedObject = Instantiate(Resources.Load<GameObject>(renderedObjectsPath + objectPath), RenderedObjectPosition, Quaternion.identity, RenderedObjectsParent.transform);
        }

        if (renderedObject != null)
        {
            renderedObject.SetActive(true);
            if (ForcedRenderTexture != null)
            {
                SetRendererTexture();
                TargetRawImage.texture = ForcedRenderTexture;
            }
            else
            {
                // Without a forced texture, the prefab needs a child Camera, whose target texture
                // is displayed.
                TargetRawImage.texture = renderedObject.GetComponentInChildren<Camera>().targetTexture;
            }

            Debug.LogError("Set " + TargetRawImage.texture);
        }
        
        if (renderedObject != null && renderedObject.activeInHierarchy)
        {
            if (OnOfferObjectAsyncLoadingCompleted != null)
            {
                OnOfferObjectAsyncLoadingCompleted.Invoke(renderedObject);
            }
            // Clearing the request stops OnEnable from reloading an object that is already shown.
            ObjectPathToLoad = "";
        }
        
        loadAssetCoroutine = null;
    }

    void SetRendererTexture()
    {
        if (renderedObject.GetComponentInChildren<ClearTargetTextureOnLoad>())
            renderedObject.GetComponentInChildren<ClearTargetTextureOnLoad>().setTargetTexture(ForcedRenderTexture);
        else
            renderedObject.GetComponentInChildren<Camera>().targetTexture = ForcedRenderTexture;
    }

    public void OnDisable()
    {
        currentlyRenderedObjectPath = "";
        if (renderedObject != null)
        {
            // Popup objects are always destroyed. Other objects are only hidden unless
            // DestroyRenderedObjectOnDisable is set.
            if (DestroyRenderedObjectOnDisable || IsOnPopup)
            {
                Destroy(renderedObject);
            }
            else
            {
                renderedObject.SetActive(false);
            }
        }
    }
}
