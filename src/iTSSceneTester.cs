using UnityEngine;

public class iTSSceneTester : MonoBehaviour
{
    public bool testCarThrottle;
    public float throttleAmount = 1000f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The Inspector flag works as a one-shot trigger: it resets at once, so each tick sends
        // one throttle event.
        if(testCarThrottle)
        {
            testCarThrottle = false;
            EventManager.TriggerEvent(new GameplayEvent.CarForceThrottle(throttleAmount));
        }//if
    }
}
