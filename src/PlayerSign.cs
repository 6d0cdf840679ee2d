using System.Collections.Generic;
using ControlFreak2;
using UnityEngine;

/// <summary>
/// On the player's bus: the signs the player gives the traffic ahead. It keeps the cars inside the bus's
/// PlayerSignTrigger zone (in front of the bus). The dim flash (GameplayEvent.GiveDim) flashes them
/// (SetBeamed); the horn (hornKey) sounds the horn fitted on the player's bus (PlayerAudio.horn, else the
/// bus's own: hornAudio's clip), and they pull aside (SetAside) and answer with their own horn
/// (PlayKlaxon) klaxonAnswerDelay seconds later.
/// </summary>
public class PlayerSign : MonoBehaviour
{
    public PlayerSignTrigger signTrigger;
    public AudioSource hornAudio;
    public KeyCode hornKey = KeyCode.H;
    public float klaxonAnswerDelay = 1f;

    private readonly List<BUSSIDTrafficCar> _carsInZone = new List<BUSSIDTrafficCar>();

    private void Awake()
    {
        signTrigger.OnCarTriggerEnter = OnCarEnter;
        signTrigger.OnCarTriggerExit = OnCarExit;
        EventManager.AddListener<GameplayEvent.GiveDim>(OnGiveDim);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameplayEvent.GiveDim>(OnGiveDim);
    }

    private void Update()
    {
        if (CF2Input.GetKeyDown(hornKey))
        {
            SoundHorn();
        }
    }

    private void OnCarEnter(BUSSIDTrafficCar car)
    {
        if (!_carsInZone.Contains(car))
        {
            _carsInZone.Add(car);
        }
    }

    private void OnCarExit(BUSSIDTrafficCar car)
    {
        _carsInZone.Remove(car);
    }

    /// <summary>The cars in the zone; a car gone (its section unloaded) leaves no exit, so it is dropped here.</summary>
    private BUSSIDTrafficCar[] CarsInZone()
    {
        _carsInZone.RemoveAll(car => car == null);
        return _carsInZone.ToArray();
    }

    private void OnGiveDim(GameplayEvent.GiveDim e)
    {
        if (e.isDim)
        {
            foreach (BUSSIDTrafficCar car in CarsInZone())
            {
                car.SetBeamed(true);
            }
        }
    }

    public void SoundHorn()
    {
        AudioClip horn = GameController.Instance != null ? GameController.Instance.PlayerAudio.horn : null;
        if (horn == null)
        {
            horn = hornAudio.clip;
        }
        hornAudio.PlayOneShot(horn);

        foreach (BUSSIDTrafficCar car in CarsInZone())
        {
            car.SetAside(gameObject);
            car.PlayKlaxon(horn != null ? horn.name : string.Empty, klaxonAnswerDelay);
        }
    }
}
