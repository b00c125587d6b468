using UnityEngine;
using Solnelix.LevelGenerationTool.Occlusion;




namespace Solnelix.LevelGenerationTool.Lighting
{
    public class GenericLight : MonoBehaviour
    {
        public enum LightTypes
        {
            Normal,
            Flickering,
            Flickering2,
            Pop,
            Off
        }

        public enum SwitchType
        {
            None,
            Room,
            Generic
        }

        public LightTypes lightType = LightTypes.Normal;
        public SwitchType switchType;
        public bool reversePower;
        public float normalIntensity;



        public float maxOnTime = 0.4f;
        public float randomOnTime = 0.2f;
        public float maxOffTime = 2.0f;
        public float randomOffTime = 1.2f;

        public float minIntensity = 0.3f;
        public float maxIntensity = 0.5f;

        public float minFlickerIntensity = 0.15f;
        public float maxFlickerIntensity = 0.75f;

        public bool BreakForLight;
        AudioSource source;

        private bool switchOn = false;
        private bool isPowered;


        public int lastFrameSet = -1;
        public int lastFrameUpdated = -1;

        float perlinXValue;
        LightCull2 lightCuller;
        BulbShader[] bulbShaders;

        private LightTypes currentLightType = LightTypes.Normal;
        private LightTypes startingLightType = LightTypes.Normal;
        float flickeringIntensity = 0.0f;
        bool attachedLightSwitch = false;

        void Awake()
        {
            SaveToNormalIntensity();
            bulbShaders = GetComponents<BulbShader>();
            source = GetComponent<AudioSource>();
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.maxDistance = 2;
                source.rolloffMode = AudioRolloffMode.Linear;
            }

            perlinXValue = Random.Range(0.1f, 65535f);
            currentLightType = lightType;

            UpdateLight();

            genComplete = false;

        }


        void Start()
        {
            NodeData data = LevelGeneration.GetNodeDataAtPosition(transform.position);
            if (data != null)
            {
                data.nodeLights.Add(this);
                if (!AttachedLightSwitch && reversePower == true)
                    OnSwitchOn();
            }
        }

        void OnGenerationComplete()
        {
            lightCuller = GetComponent<Light>().GetComponent<LightCull2>();
            isPowered = true;

            UpdateLight();
            genComplete = true;
        }

        static bool genComplete = false;

        void Update()
        {
            if (genComplete)
            {


                if (On)
                {
                    switch (ActualLightType)
                    {
                        case LightTypes.Flickering2:
                            Flicker2();
                            break;
                    }

                    UpdateIntensity();

                    switch (ActualLightType)
                    {
                        case LightTypes.Flickering2:
                            UpdateBulb();
                            break;
                    }

                }
            }
        }


        bool PlayerDistanceCheck()
        {
            if (Vector3.Distance(transform.position, References.Cam.transform.position) < 2.5f)
            {
                return true;
            }
            return false;
        }


        void Flicker2()
        {

            float newIntensity = Mathf.PerlinNoise(perlinXValue, Time.time * 5);
            flickeringIntensity = (Mathf.Lerp(minFlickerIntensity, maxFlickerIntensity, newIntensity)) / 1.1f;

            source.maxDistance = 2.5f;

        }

        public void UpdateLight()
        {

            if (lightCuller != null)
            {
                lightCuller.On = On && IsLightTypeOn;
            }

            if (bulbShaders != null)
            {
                for (int i = 0; i < bulbShaders.Length; i++)
                {
                    BulbShader shader = bulbShaders[i];

                 
                    if (shader != null)
                    {
                        shader.forceOffDiffuse = false;
                    }

                }
            }

            UpdateIntensity();
            UpdateBulb();
        }

        void UpdateBulb()
        {
            if (On && IsLightTypeOn)
            {
                switch (ActualLightType)
                {
                    case LightTypes.Flickering2:
                        DoBulbIntensityChange(flickeringIntensity / 1.4f);
                        break;
                    default:
                        DoBulbIntensityChange(1);
                        break;
                }
            }
            else
            {
                DoBulbIntensityChange(0);
            }
        }

        void UpdateIntensity()
        {
            if(BreakForLight && lastBreakLightType != ActualLightType)
            {
                lastBreakLightType = ActualLightType;
#if UNITY_EDITOR
                Debug.Break();
#endif
            }
            if (On)
            {
                switch (ActualLightType)
                {
                    case LightTypes.Normal:
                        GetComponent<Light>().intensity = normalIntensity;
                        break;
                    case LightTypes.Flickering2:
                        GetComponent<Light>().intensity = flickeringIntensity;
                        break;
                    case LightTypes.Off:
                        GetComponent<Light>().intensity = (0.0f);
                        break;
                }
            }
            else
            {
                GetComponent<Light>().intensity = (0.0f);
            }
        }

        void DoBulbIntensityChange(float _intensity)
        {
            if (bulbShaders != null)
            {
                for (int i = 0; i < bulbShaders.Length; i++)
                {
                    BulbShader shader = bulbShaders[i];

                    if (shader != null)
                    {
                        shader.SetFromIntensity(_intensity);

                    }
                }
            }
        }

        public void OnSwitchOn()
        {
            if(reversePower == true)
            {
                lightType = LightTypes.Off;
            }
            switchOn = true;
            lightType = startingLightType;
            UpdateLight();
        }

        public void OnSwitchOff()
        {
            if(reversePower == false)
            {
                lightType = LightTypes.Off;
            }
            switchOn = false;
            UpdateLight();
        }

        public void OnToggle()
        {
            On = !On;
            UpdateLight();
        }

        public bool On
        {
            get { return ((isPowered && !reversePower || !isPowered && reversePower) && (switchOn || switchType == SwitchType.None)) || isPowered && reversePower && !switchOn; }
            set
            {
                // the switch is turned to whichever side gives the asked state
                if (value != On)
                {
                    switchOn = !switchOn;
                }
                if (lightCuller != null)
                {
                    lightCuller.On = value;
                }
                UpdateLight();
            }
        }

        public void SaveToNormalIntensity()
        {
            normalIntensity = GetComponent<Light>().intensity;
            UpdateLight();
        }

        public LightTypes CurrentLightType
        {
            get { return currentLightType; }
            set { currentLightType = value; }
        }

        public LightTypes ActualLightType
        {
            get { return lightType == LightTypes.Off ? LightTypes.Off : CurrentLightType; }
        }

        public LightTypes StartingLightType
        {
            get { return startingLightType; }
            set { startingLightType = value; }
        }


        bool IsLightTypeOn { get { return lightType != LightTypes.Off; } }

        public bool AttachedLightSwitch
        {
            get
            {
                return attachedLightSwitch;
            }

            set
            {
                attachedLightSwitch = value;
            }
        }

        public bool IsPowered
        {
            get
            {
                return isPowered;
            }
        }

        private GenericLight.LightTypes lastBreakLightType;
    }
}
