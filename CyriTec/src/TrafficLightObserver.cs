/*
 * Drives one traffic light's visuals from its parent intersection. On start it finds the
 * intersection's street entry whose link generator is its parent. It then creates one flare
 * container per color, stacked around the lamp's bounds center, and sets red. slowUpdate,
 * scheduled from onEnable with 0.25, asks the intersection for green, then yellow, otherwise red.
 * It swaps the renderer's shared material to match. Flares show only when the camera is within 75
 * units and at a suitable angle. Flare prefabs are instantiated on the first activation; after
 * that only the container matching the current state is active.
 */
using UnityEngine;

public class TrafficLightObserver : GARRETRAMonoBehaviour
{
    public enum LightState
    {
        Green,
        Yellow,
        Red,
        Warning,
    }

    /// <summary>
    /// Sets the vertical spacing between lamp positions and the sideways offset of the twin flares
    /// on double lights.
    /// </summary>
    private const float LIGHT_DELTA_DISTANCE = 0.35f;
    private const float ACTIVE_AREA = 75f;
    private const float ACTIVE_ANGLE_FACTOR = 0.15f;
    
    public Renderer lightRenderer;
    public Material greenMaterial;
    public Material yellowMaterial;
    public Material redMaterial;

    [SerializeField]
    private bool doubleTrafficLight = false;
    
    /// <summary>
    /// Starts as Warning, which no query returns, so the first setLightState call never hits the
    /// equal-state early return.
    /// </summary>
    private LightState _currentState = LightState.Warning;
    private Intersection _inter;
    private RoadLinkGenerator _generator;
    private Intersection.StreetInfo _street;
    private GameObject proFlareContainerGreen;
    private GameObject proFlareContainerYellow;
    private GameObject proFlareContainerRed;
    private float stateLocDif;
    /// <summary>
    /// Starts true so the setFlaresActive(false) call in onStart passes the equality check and
    /// hides every container.
    /// </summary>
    private bool curFlaresActive = true;
    
    private bool flaresInit;

    private Vector3 flarePosition;
    [SerializeField]
    private Vector3 flareInstanceEulers = new Vector3(90, 0, 0);

    public LightState getLightState()
    {
        return _currentState;
    }
    
    protected override void onStart()
    {
        _inter = GetComponentInParent<Intersection>();
        _generator = GetComponentInParent<RoadLinkGenerator>();

        if (_inter == null || _generator == null)
        {
            Debug.LogError(name + ": This TrafficLight is not a child of an Intersection and a RoadLinkGenerator. But it has to!", gameObject);
            return;
        }
        
        _street = null;
        foreach (var connectedStreet in _inter.connectedStreets)
        {
            if (connectedStreet.linkGenerator == _generator)
            {
                _street = connectedStreet;
                break;
            }
        }

        if (_street == null)
        {
            Debug.LogError(name + ": The street this traffic light is for has not been found!", gameObject);
            return;
        }
        
        if (lightRenderer == null)
        {
            lightRenderer = GetComponent<Renderer>();
        }
        
        if (lightRenderer != null)
        {
            // One shared material for yellow and red marks a two-state light: no yellow container
            // is made, and the other two sit 0.175 from the center instead of 0.35.
            bool hasYellowAndRed = yellowMaterial != redMaterial;
            var lightPos = lightRenderer.bounds.center;

            stateLocDif = hasYellowAndRed ? LIGHT_DELTA_DISTANCE : 0.175f;

            proFlareContainerGreen = createProFlareContainer("ProFlareContainerGreen", lightPos - Vector.Up * stateLocDif);
            if (hasYellowAndRed)
            {
                proFlareContainerYellow = createProFlareContainer("ProFlareContainerYellow", lightPos);
            }
            proFlareContainerRed = createProFlareContainer("ProFlareContainerRed", lightPos + Vector.Up * stateLocDif);

            setFlaresActive(false);
            
            // slowUpdate measures camera distance and direction from this bounds center.
            flarePosition = lightPos;
        }
        
        setLightState(LightState.Red);
    }

    private GameObject createProFlareContainer(string flareName, Vector3 worldPos)
    {
        var container = new GameObject(flareName);
        var containerTransform = container.transform;
        // Parents without keeping the world pose, resets local scale and rotation, then places the
        // container at the given world position.
        containerTransform.SetParent(transform, false);
        containerTransform.localScale = Vector.One;
        containerTransform.localRotation = Vector.IdentityQuat;
        containerTransform.position = worldPos;

        return container;
    }

    private void instantiateProFlarePrefab(GameObject prefab, GameObject container)
    {
        var spawnedProFlare = instantiatePrefabAtParent(prefab, container);
        if (doubleTrafficLight && spawnedProFlare != null)
        {
            // Double lights get two flares per color, 0.35 to each side along the container's
            // local x axis.
            spawnedProFlare.transform.localPosition = new Vector3(LIGHT_DELTA_DISTANCE, 0, 0);
            
            var spawnedProFlare2 =instantiatePrefabAtParent(prefab, container);
            spawnedProFlare2.transform.localPosition = new Vector3(-LIGHT_DELTA_DISTANCE, 0, 0);
        }
    }

    private GameObject instantiatePrefabAtParent(GameObject prefab, GameObject container)
    {
        // A null container covers the yellow slot of two-state lights; the caller also skips the
        // twin flare when this returns null.
        if (container == null || prefab == null)
        {
            return null;
        }
        
        var proFlare = Instantiate(prefab);
        var proFlareTransform = proFlare.transform;
        var containerTransform = container.transform;
        proFlareTransform.SetParent(containerTransform, false);
        proFlareTransform.localPosition = Vector.Zero;
        proFlareTransform.localScale = Vector.One;
        proFlareTransform.localRotation = Quaternion.Euler(flareInstanceEulers);

        return proFlare;
    }
    
    protected override void onEnable()
    {
        InvokeRepeating(slowUpdate, 0.25f);
    }

    private void slowUpdate()
    {
        // Does nothing when onStart found no intersection or street.
        if (_inter == null || _street == null)
            return;

        var currState = _inter.hasGreen(_street) ? 
            LightState.Green: 
            (_inter.hasYellow(_street) ? 
                LightState.Yellow : 
                LightState.Red);

        setLightState(currState);
        
        bool shouldFlaresBeActive = false;
        var cam = GARRETRACamera.main;
        var diffVectorForward = flarePosition - cam.transform.position;
        // Comparing squared lengths avoids a square root: 75 units becomes 5625.
        if (diffVectorForward.sqrMagnitude < ACTIVE_AREA * ACTIVE_AREA)
        {
            // The camera-to-lamp direction is compared with the green container's forward axis; a
            // dot above 0.15 is a cone of about 81 degrees half-angle.
            var fwd = proFlareContainerGreen.transform.forward;
            var diffVectorNormalizedUnit = fwd;
            var dotProdForward = Vector3.Dot(diffVectorForward.normalized, diffVectorNormalizedUnit);
            if (dotProdForward > ACTIVE_ANGLE_FACTOR)
            {
                shouldFlaresBeActive = true;
            }
        }
        
        setFlaresActive(shouldFlaresBeActive);
    }

    private void setFlaresActive(bool flaresActive)
    {
        // Returns early when nothing changes, so containers are toggled only on transitions.
        if (curFlaresActive == flaresActive)
            return;
        
        curFlaresActive = flaresActive;
        
        // Prefabs are instantiated only on the first activation; later activations reuse them.
        if (flaresActive && !flaresInit)
        {
            flaresInit = true;
            instantiateProFlarePrefab(Config.data.greenTrafficLightFlarePrefab, proFlareContainerGreen);
            instantiateProFlarePrefab(Config.data.yellowTrafficLightFlarePrefab, proFlareContainerYellow);
            instantiateProFlarePrefab(Config.data.redTrafficLightFlarePrefab, proFlareContainerRed);
        }

        updateFlares();
    }

    private void updateFlares()
    {
        proFlareContainerGreen.SetActive(curFlaresActive && _currentState == LightState.Green);
        // Two-state lights have no yellow container.
        if (proFlareContainerYellow != null)
        {
            proFlareContainerYellow.SetActive(curFlaresActive && _currentState == LightState.Yellow);
        }
        proFlareContainerRed.SetActive(curFlaresActive && _currentState == LightState.Red);
    }

    public void setLightState(LightState state)
    {
        // Without a renderer, the state stays Warning and neither material nor flares change.
        if (lightRenderer == null)
        {
            return;
        }
        
        if (_currentState == state)
            return;
        
        _currentState = state;

        switch (_currentState)
        {
            case LightState.Green:
                lightRenderer.sharedMaterial = greenMaterial;
                break;
            case LightState.Yellow:
                lightRenderer.sharedMaterial = yellowMaterial;
                break;
            case LightState.Red:
                lightRenderer.sharedMaterial = redMaterial;
                break;
        }

        // Refreshes flare visibility so the active container follows the new state.
        updateFlares();
    }
}
