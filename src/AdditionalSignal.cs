/*
 * Mirrors a parent renderer's emission color and flare visibility onto this object, re-copying
 * whenever the root's BUSSIDTrafficCar raises OnSignalChanged. Awake caches references and
 * subscribes, Start makes the first copy, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class AdditionalSignal : MonoBehaviour
{
    public Renderer parent;
    private BUSSIDTrafficCar trafficCar;

    private Renderer myRenderer;
    private GameObject myFlare;


    private void Awake()
    {
        var carRoot = transform.root;
        trafficCar = carRoot.GetComponent<BUSSIDTrafficCar>();
        // GetChild(0) throws if this object has no children.
        myFlare = transform.GetChild(0).gameObject;
        if (trafficCar != null)
        {
            trafficCar.OnSignalChanged += CopyParentLight;
        }

        myRenderer = GetComponent<MeshRenderer>();
    }

    private void Start()
    {
        if (trafficCar != null)
        {
            CopyParentLight();
        }
    }

    private void CopyParentLight()
    {
        var col = parent.materials[0].GetColor("_EmissionColor");
        trafficCar.SetEmissionColor(myRenderer, col, 0);
        if (myFlare != null)
        {
            // The flare shows only while the parent's first child is active in the hierarchy.
            myFlare.SetActive(parent.transform.GetChild(0).gameObject.activeInHierarchy);
        }
    }

    private void OnDestroy()
    {
        if (trafficCar != null)
        {
            trafficCar.OnSignalChanged -= CopyParentLight;
        }
    }
}
