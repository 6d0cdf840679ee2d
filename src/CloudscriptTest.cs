/*
 * Inspector-driven test harness for backend fuel and time-token requests. Ticking a Do flag makes
 * Update send the matching request once. Each request only logs its callback results or an error.
 */
using UnityEngine;
using PlayFab.ClientModels;

public class CloudscriptTest : MonoBehaviour
{
    public bool DoGetUserFuel;
    public bool DoBuyFuel;
    public bool DoResetFuel;
    public bool DoGetTimeToken;
    public string timeTokenId;

    void GetUserFuel()
    {
        EventManager.TriggerEvent ( new BackendEvent.GetUserFuel(
        value => 
        {
            Debug.Log ( "Fuel value:" + value );
        },
        () =>
        {
            Debug.LogError ( "Error get user fuel" );
        }));
    }

    void BuyFuel()
    {
        // Fixed inputs for a buy request of type solar. They are logged with the result so the
        // fuel before and after can be compared.
        float startVal = 15, plusVal = 1;
        EventManager.TriggerEvent ( new GameplayEvent.BuyFuel ( "solar", startVal, plusVal, true,
        result =>
        {
            Debug.Log ( "startVal:" + startVal );
            Debug.Log ( "plusVal:" + plusVal );
            Debug.Log ( "is success:" + result.success );
            Debug.Log ( "current money:" + result.currentMoney );
            Debug.Log ( "endVal:" + result.currentFuel );
        },
        () =>
        {
            Debug.LogError ( "Error buy fuel" );
        }));
    }

    void ResetFuel()
    {
        EventManager.TriggerEvent(new BackendEvent.ResetUserFuel (
        currentFuel =>
        {
            Debug.Log ( "Setelah direset, bensin sekarang jadi:" + currentFuel );
        },
        () =>
        {
            Debug.LogError ( "Error reset fuel" );
        }));
    }

    void GetTimeToken()
    {
        // Queries the token named by timeTokenId and logs its current value, recharge settings and
        // seconds left. The error callback logs only a fixed message.
        TimeTokenBackend.GetTimeTokenInfo(timeTokenId, data =>
        {
            Debug.Log("current value:"+data.CurrentValue);
            Debug.Log("recharge time:" + data.RechargeTime);
            Debug.Log("recharge max:" + data.RechargeMax);
            Debug.Log("seconds to recharge:" + data.SecondsToRecharge);
            Debug.Log("error:" + data.Error);
        },
        error =>
        {
            Debug.LogError("Error");
        });
    }

	void Start ()
    {
    }

	void Update ()
    {
        // Each flag is cleared before its call, so one tick sends one request. Flags ticked
        // together all fire in the same frame, in this order.
        if(DoGetUserFuel)
        {
            DoGetUserFuel = false;
            GetUserFuel();
        }

        if(DoBuyFuel)
        {
            DoBuyFuel = false;
            BuyFuel();
        }

        if(DoResetFuel)
        {
            DoResetFuel = false;
            ResetFuel();
        }

        if (DoGetTimeToken)
        {
            DoGetTimeToken = false;
            GetTimeToken();
        }
	}
}
