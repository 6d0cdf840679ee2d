/*
 * Passes Unity trigger enter, stay and exit callbacks to optional delegate fields, only for
 * colliders on or under a BUSSIDTrafficCar; other colliders and unassigned delegates are skipped.
 */
using UnityEngine;

public class PlayerSignTrigger : MonoBehaviour
{
    private float minDegree = 0;
    private float maxDegree = 0;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        // GetComponentInParent checks the collider's own object first, then its parents, so a car
        // with colliders on child objects is still found.
        BUSSIDTrafficCar car = other.GetComponentInParent<BUSSIDTrafficCar>();
        if (car != null && OnCarTriggerEnter != null)
        {
            OnCarTriggerEnter(car);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        BUSSIDTrafficCar car = other.GetComponentInParent<BUSSIDTrafficCar>();
        if (car != null && OnCarTriggerStay != null)
        {
            OnCarTriggerStay(car);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        BUSSIDTrafficCar car = other.GetComponentInParent<BUSSIDTrafficCar>();
        if (car != null && OnCarTriggerExit != null)
        {
            OnCarTriggerExit(car);
        }
    }

    /// <summary>
    /// These are plain delegate fields, not events, so assigning one with = replaces earlier
    /// subscribers while += adds to them.
    /// </summary>
    public delegate void _OnCarTriggerred(BUSSIDTrafficCar car);
    public _OnCarTriggerred OnCarTriggerEnter = null;
    public _OnCarTriggerred OnCarTriggerStay = null;
    public _OnCarTriggerred OnCarTriggerExit = null;
}
