using UnityEngine;

public class CityMapZoom : MonoBehaviour
{
    [SerializeField] private Camera mainCamera;
    [SerializeField] private RectTransform zoomTransform;

    [SerializeField] private Vector3 maxZoom = new Vector3(1.7f, 1.7f, 1f);
    [SerializeField] private Vector3 minZoom = new Vector3(1.3f, 1.3f, 1f);
    private float maxAsp = 2.0f;
    private float minAsp = 1.7f;

    public void ZoomMap(int mapSize)
    {
        // Lerp clamps to 0..1, so an aspect of 1.7 or below gives minZoom, 2.0 and wider gives
        // maxZoom, and aspects in between scale proportionally. mapSize is not used.
        zoomTransform.localScale = Vector3.Lerp(maxZoom, minZoom, (maxAsp - mainCamera.aspect) / (maxAsp - minAsp));
    }
}
