/*
 * Drives the glow of every lamp and dashboard indicator by switching renderers between three
 * shared material property blocks that differ only in a glow multiplier. RegisterLamp sorts
 * renderers into lamp groups and moves their materials to the lamp shader. Update then works out
 * each group's state every frame from the IsOn flags, the headlight state, the controller's brake,
 * throttle and steer inputs, and the engine's movement direction. A relay timer blinks the turn
 * signals and the alarm, and releasing a strong steer cancels the turn signals.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleLamps : VehiclePart
{
    public bool TurnRelayIsOn { get { return turnRelayIsOn; } }

    public VehicleLamps.Lamps cityLight;
    public VehicleLamps.Lamps brake;
    public VehicleLamps.Lamps frontReverse;
    public VehicleLamps.Lamps backReverse;
    public VehicleLamps.Lamps frontHazard;
    public VehicleLamps.Lamps rearHazard;
    public VehicleLamps.Lamps signalTurnLeft;
    public VehicleLamps.Lamps signalTurnRight;
    public VehicleLamps.Lamps indFuel;
    public VehicleLamps.Lamps indAlarm;
    public VehicleLamps.Lamps indParking;
    public VehicleLamps.Lamps indDoors;
    public VehicleLamps.Lamps indNearLight;
    public VehicleLamps.Lamps indFarLight;

    /// <summary>
    /// A group of renderers that always share one property block; it caches the last block so
    /// frames with an unchanged state make no renderer calls.
    /// </summary>
    public class Lamps
    {
        VehicleLamps parent;

        public List<MeshRenderer> renderers = new List<MeshRenderer>();

        MaterialPropertyBlock currentBlock;

        public Lamps(VehicleLamps _parent)
        {
            parent = _parent;
        }

        public void SetBlock(MaterialPropertyBlock mpb)
        {
            // A reference comparison: Update passes only the three shared blocks, so this cheap
            // test lets it call SetBlock every frame without extra work.
            if (currentBlock != mpb)
            {
                currentBlock = mpb;

                bool needToUpdate = false;

                for (int i = 0; i < renderers.Count; i++)
                {
                    // Destroyed renderers test false and are removed after the loop, so the list
                    // keeps only live renderers.
                    if (renderers[i])
                    {
                        renderers[i].SetPropertyBlock(mpb);
                    }
                    else
                    {
                        needToUpdate = true;
                    }
                }

                if (needToUpdate)
                {
                    renderers.RemoveAll(r => r == null);
                }
            }
        }

        public void SetMaterials(GameObject go)
        {
            // Inactive children are included, so lamps hidden at registration still switch when
            // they are shown later.
            MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>(true);

            foreach (MeshRenderer mr in renderers)
            {
                // There is no duplicate check, so registering the same object twice lists its
                // renderers twice.
                this.renderers.Add(mr);

                Material[] mats = mr.sharedMaterials;

                if (mats != null && mats.Length > 0)
                {
                    for (int i = 0; i < mats.Length; i++)
                    {
                        Material mat = mats[i];

                        // Gathers every material changed by any group into the parent's single
                        // set.
                        if (!parent.usedMaterials.Contains(mat))
                        {
                            parent.usedMaterials.Add(mat);
                        }

                        // This edits the shared material itself, so every renderer that uses it
                        // gets the lamp shader, not only this group's.
                        mat.shader = VehicleSettings.I.lampsShader;

                        // A missing _GlowTex is filled with the default glow texture from
                        // settings.
                        if (mat.GetTexture("_GlowTex") == null)
                        {
                            mat.SetTexture("_GlowTex", VehicleSettings.I.defaultGlowTexture);
                        }
                    }
                }
            }
        }

        public void RegisterObject(GameObject go)
        {
            // A null object is ignored, so a lamp part may be left out.
            if (go != null)
            {
                SetMaterials(go);
            }
        }
    }

    /// <summary>
    /// Switch flags set by other components and read every frame by Update, which also writes the
    /// two turn-signal flags back when a steer is released.
    /// </summary>
    public class IsOn
    {
        public bool headlightNear;
        public bool headlightFar;

        public bool alarm;
        public bool leftSignal;
        public bool rightSignal;

        public bool doors;
        public bool fuel;
        public bool parking;
        public bool dim;
    }


    // светомаскировка для выключенных фар - чтобы все лампы были серыми в определённой гамме, выдержаной на самом же материале
    static MaterialPropertyBlock blockOff;

    // заполняет GlowTex на среднюю яркость
    static MaterialPropertyBlock blockMid;

    // заполняет GlowTex на максимальную яркость
    static MaterialPropertyBlock blockOn;


    /// <summary>
    /// Half period of the blink: the relay flips every 0.25 s, which gives one on-off cycle per 0.5
    /// s.
    /// </summary>
    const float turnRelayInterval = 0.25f;
    float turnRelayTime;
    bool turnRelayIsOn;

    bool triggerTurnsOff;
    /// <summary>
    /// Absolute steer input from the previous frame, used to detect a release.
    /// </summary>
    float wasSteerInput;

    public HashSet<Material> usedMaterials = new HashSet<Material>();

    public IsOn isOn = new IsOn();

    /// <summary>
    /// создание мат-блоков, расстановка во все необходимые куски по массивам, кеширование
    /// </summary>
    private void Awake()
    {
        // These are static, so all VehicleLamps share them; multipliers 0, 1 and 2 give off,
        // middle and full glow.
        blockOff = new MaterialPropertyBlock();
        blockMid = new MaterialPropertyBlock();
        blockOn = new MaterialPropertyBlock();

        blockOff.SetFloat("_glowTexMultiply", 0f);
        blockMid.SetFloat("_glowTexMultiply", 1f);
        blockOn.SetFloat("_glowTexMultiply", 2f);

        // The groups must exist before RegisterLamp is called, so registration has to come after
        // Awake.
        cityLight = new Lamps(this);
        brake = new Lamps(this);
        frontReverse = new Lamps(this);
        backReverse = new Lamps(this);
        frontHazard = new Lamps(this);
        rearHazard = new Lamps(this);
        signalTurnLeft = new Lamps(this);
        signalTurnRight = new Lamps(this);

        indFuel = new Lamps(this);
        indAlarm = new Lamps(this);
        indParking = new Lamps(this);
        indDoors = new Lamps(this);
        indNearLight = new Lamps(this);
        indFarLight = new Lamps(this);
    }

    public void RegisterLamp(GameObject go, VehiclePart.PartType lampType)
    {
        // Part types with no case here fall through and register nothing.
        switch (lampType)
        {
            case PartType.Lamp_Reverse_Back:

                backReverse.RegisterObject(go);

                break;
            case PartType.Lamp_Brake:

                brake.RegisterObject(go);

                break;
            case PartType.Lamp_CityLight:

                cityLight.RegisterObject(go);

                break;
            case PartType.Lamp_Hazard_Front:

                frontHazard.RegisterObject(go);

                break;
            case PartType.Lamp_Reverse_Front:

                frontReverse.RegisterObject(go);

                break;
            case PartType.Indicator_Alarm:

                indAlarm.RegisterObject(go);

                break;
            case PartType.Indicator_Doors:

                indDoors.RegisterObject(go);

                break;
            case PartType.Indicator_Light_Far:

                indFarLight.RegisterObject(go);

                break;
            case PartType.Indicator_Fuel:

                indFuel.RegisterObject(go);

                break;
            case PartType.Indicator_Light_Near:

                indNearLight.RegisterObject(go);

                break;
            case PartType.Indicator_Parking:

                indParking.RegisterObject(go);

                break;
            case PartType.Lamp_Hazard_Rear:

                rearHazard.RegisterObject(go);

                break;
            // Exterior turn lamps and their dashboard indicators share one group, so they blink in
            // step.
            case PartType.Lamp_Turn_Left:
            case PartType.Indicator_Turn_Left:

                signalTurnLeft.RegisterObject(go);

                break;
            case PartType.Lamp_Turn_Right:
            case PartType.Indicator_Turn_Right:

                signalTurnRight.RegisterObject(go);

                break;
        }
    }

    /// <summary>
    /// блоки выставляются из трёх заготовок, статусы установки положения ламп меняются +-раз за кадр.
    /// самое важное при работе с фарами - это нечасто дёргать параметры самих фар
    /// </summary>
    private void Update()
    {
        // Either headlight flag counts, so the brake lamps can glow at middle level as tail
        // lights.
        bool headlightOn = isOn.headlightNear || isOn.headlightFar;

        // габариты горят, когда фары включены или выставлен isOn.dim
        cityLight.SetBlock(vehicle.lights.state != VehicleLights.HeadlightState.Off || isOn.dim ? blockOn : blockOff);

        // Any positive brake input gives full glow; without it, brake lamps show middle glow when
        // a headlight flag is set and go dark otherwise.
        bool brakeisOn = vehicle.controller.brakeInput > 0;

        if (brakeisOn)
        {
            brake.SetBlock(blockOn);
        }
        else
        {
            brake.SetBlock(headlightOn ? blockMid : blockOff);
        }

        turnRelayTime -= Time.deltaTime;

        if (turnRelayTime <= 0)
        {
            // Adds whole intervals until the timer is positive again and keeps the remainder, so
            // the rhythm holds across uneven frames. Example: -0.02 gives 0 from the cast and
            // becomes 0.23; after a long frame, -0.3 gives -1 and becomes 0.2. The relay still
            // flips only once per call.
            turnRelayTime -= turnRelayInterval * ((int)(turnRelayTime / turnRelayInterval) - 1);
            turnRelayIsOn = !turnRelayIsOn;
        }

        // The alarm overrides the side flags and blinks both sides; whenever the relay is off,
        // both groups go dark even while signalling.
        signalTurnLeft.SetBlock((isOn.alarm || isOn.leftSignal) && turnRelayIsOn ? blockOn : blockOff);
        signalTurnRight.SetBlock((isOn.alarm || isOn.rightSignal) && turnRelayIsOn ? blockOn : blockOff);

        indAlarm.SetBlock((isOn.alarm && turnRelayIsOn) ? blockOn : blockOff);

        indNearLight.SetBlock(isOn.headlightNear ? blockOn : blockOff);
        indFarLight.SetBlock((isOn.headlightFar || isOn.dim) ? blockOn : blockOff);

        indDoors.SetBlock(isOn.doors ? blockOn : blockOff);
        indFuel.SetBlock(isOn.fuel ? blockOn : blockOff);
        indParking.SetBlock(isOn.parking ? blockOn : blockOff);

        bool reverseIsOn = false;

        // Reverse lamps need negative throttle and real backward motion. moveDirection is last
        // position minus current, so a positive dot product with the flattened forward axis means
        // the car moved backward. The 0.01 threshold is a world distance per frame along forward,
        // which ignores small drift.
        if (vehicle.controller.throttleInput < 0)
        {
            Vector3 mDir = vehicle.engine.moveDirection;
            Vector3 wDir = vehicle.transform.forward;
            mDir.y = 0;
            wDir.y = 0;

            reverseIsOn = Vector3.Dot(mDir, wDir) > 0.01f;
        }

        frontReverse.SetBlock(reverseIsOn ? blockOn : blockOff);
        backReverse.SetBlock(reverseIsOn ? blockOn : blockOff);



        float steer = Mathf.Abs(vehicle.controller.steerInput);

        // Turn signals cancel when the absolute steer drops from 0.5 or more to below 0.5, like a
        // self-cancelling stalk; a signal set without steering stays on.
        if (wasSteerInput >= 0.5f && steer < 0.5f)
        {
            isOn.leftSignal = false;
            isOn.rightSignal = false;
        }

        wasSteerInput = steer;
    }

    public override bool HideInSceneTree()
    {
        return true;
    }

    public override bool IsPredefined()
    {
        return true;
    }
}
