/*
 * Orbit camera for a top-down view that keeps an orbit center, a zoom distance and two angles, and
 * rebuilds its position from them at the end of every Update. Input arrives through setters that
 * only store axis values or drag positions. Update consumes them to pan, rotate and zoom, then
 * clamps the center near its starting position. setOrbitCenter eases center and zoom toward a
 * target over several frames and blocks input meanwhile; reset restores the start pose.
 */
namespace GARRETRA
{
    using System.Collections;
    using UnityEngine;

    /**
     * Camera for overview/strategy gameplay mode.
     * The camera is controlled relative to its orbit center, which does not have to be centered inside the view.
     */
    [ExecuteInEditMode]
    public class StrategyCamera : GARRETRAMonoBehaviour
    {
        [SerializeField]
        protected Vector3 orbitCenter = Vector3.zero;
        [SerializeField]
        protected float startZoomDist = 20.0f;
        [Range(0.0f, (float)(Mathf.PI * 0.5f))]
        [SerializeField]
        protected float startVAngle = (float)(Mathf.PI * 0.25f);
        [SerializeField]
        protected float startPhi;

        [SerializeField]
        protected float panSpeed = 5.0f; // world per second
        [SerializeField]
        protected float dragPanSpeed = 3.0f;
        [SerializeField]
        protected float panScreenBorderPx = 25.0f;

        /// <summary>
        /// Half-width of the square on the XZ plane, around the center stored at awake, that the
        /// orbit center may occupy; 0 or less disables the limit.
        /// </summary>
        [SerializeField]
        protected float maxCenterPosXZDeviation = 28.0f;

        [SerializeField]
        protected Vector2 minMaxZoomDistance = new Vector2(1.0f, 50.0f);
        [SerializeField]
        protected float minZoomDistanceForPanning = 20.0f; // Minimum distance between camera and orbit center that allows drag-panning.

        [SerializeField]
        protected float hSense = 0.1f;
        [SerializeField]
        protected float vSense = 0.4f;

        [SerializeField]
        protected float zoomSense = 5.0f;
        [SerializeField]
        protected float zoomSenseExponent = 2.0f;

        /// <summary>
        /// Fraction of the remaining gap that setOrbitCenter closes each frame: at 0.15 the gap
        /// shrinks to 85% per frame.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        protected float centerOnShipVelocity = 0.15f;

        /// <summary>
        /// Orbit center captured in onAwake; reset and limitCenterPos measure from it.
        /// </summary>
        private Vector3? _initialPos = null;
        private Vector2 forwardLateralAxis = Vector2.zero;
        private Vector2 _cursorAxis = Vector2.zero;

        private Camera _camera;
        private Transform _trans;
        /// <summary>
        /// Angle from straight up, in radians; Update keeps it between 0.15 and pi minus 0.15.
        /// </summary>
        private float _theta;
        private float _phi;
        private float _zoomDistance;
        private bool _camInputBlocked = false;
        private bool _orbit = false;
        private float _zoomAxis = 0.0f;

        public float getPanScreenBorderWidth()
        {
            return panScreenBorderPx;
        }

        public void setForwardAxis(float forward)
        {
            forwardLateralAxis.x = forward;
        }

        public void setLateralAxis(float lateral)
        {
            forwardLateralAxis.y = lateral;
        }
        
        public void dragView(Vector2 dragStartPos, Vector2 currCursorPos)
        {
            // active lasts one frame because Update clears it, so callers must call this every
            // frame while dragging.
            _dragData.active = true;
            _dragData.dragViewEnd = currCursorPos;
            
            // Calls less than 0.1 seconds apart count as one continuing drag and keep the world
            // point grabbed at its start. After a longer gap the start is captured again. The
            // timestamp is refreshed on every call.
            if (_dragData.timestamp + 0.1f < Time.realtimeSinceStartup)
            {
                _dragData.dragWorldStart = getCursorWorldPosition(dragStartPos);
            }
            _dragData.timestamp = Time.realtimeSinceStartup;
        }

        public void setCursorAxis(float horizontal, float vertical)
        {
            _cursorAxis = new Vector2(horizontal, vertical);
        }

        public void orbitCamera(bool orbit)
        {
            _orbit = orbit;
        }

        public void setZoomAxis(float zoom)
        {
            _zoomAxis = zoom;
        }

        public void setOrbitCenter(Vector3 center)
        {
            if (_setOrbitCenterCo != null) { StopCoroutine(_setOrbitCenterCo); }
            _setOrbitCenterCo = setOrbitCenterCo(center);
            StartCoroutine(_setOrbitCenterCo);
        }
        private IEnumerator setOrbitCenterCo(Vector3 center)
        {
            // Runs until the center is within 0.5 units of the target (squared distance 0.25) and
            // the zoom is within 0.1 of startZoomDist.
            while ((orbitCenter - center).sqrMagnitude > 0.25f || Mathf.Abs(_zoomDistance - startZoomDist) > 0.1f)
            {
                _camInputBlocked = true;
                orbitCenter = (center * centerOnShipVelocity + orbitCenter * (1.0f - centerOnShipVelocity));
                _zoomDistance = (startZoomDist * centerOnShipVelocity + _zoomDistance * (1.0f - centerOnShipVelocity));
                yield return null;
            }
            _camInputBlocked = false;
        }
        private IEnumerator _setOrbitCenterCo;

        public void reset()
        {
            _camInputBlocked = false;
            _theta = startVAngle;
            _phi = startPhi;
            _zoomDistance = startZoomDist;
            // Relies on onAwake having stored _initialPos before the first call.
            orbitCenter = _initialPos.Value;
            controlCamTrans(orbitCenter, _zoomDistance, _theta, _phi);
        }

        protected override void onAwake()
        {
            base.onAwake();
            _camera = GetComponent<Camera>();
            _trans = transform; // Cache transform.
            _initialPos = orbitCenter;

            // Auto-disable screen border panning in editor playmode.
            if (Application.isEditor && Application.isPlaying)
            {
                // getPanScreenBorderWidth reports this value, so callers see 0 while playing in
                // the editor.
                panScreenBorderPx = 0.0f;
            }

            reset();
        }

        protected void Update()
        {
            // Translate at center.
            if (!_camInputBlocked)
            {
                // Forward and right are flattened onto the XZ plane, so panning never changes
                // height, whatever the camera tilt.
                Vector3 forwardOnBoard = _trans.forward;
                forwardOnBoard.y = 0.0f;
                forwardOnBoard.Normalize();
                Vector3 right = _trans.right;
                right.y = 0.0f;
                right.Normalize();

                // Default keyboard/XInput panning.
                Vector3 panDir = forwardOnBoard * forwardLateralAxis.x;
                panDir += right * forwardLateralAxis.y;
                // Normalizing keeps diagonal input as fast as straight input, and a zero axis
                // gives no movement. Unscaled time keeps panning working when timeScale is 0.
                orbitCenter += panDir.normalized * panSpeed * Time.unscaledDeltaTime;

                // Mouse drag panning.
                bool cursorRotation = false;
                // Panning needs _zoomDistance of at least minZoomDistanceForPanning. At the
                // defaults that value and startZoomDist are both 20, so dragging pans at the start
                // pose and turns into rotation once zoomed in closer.
                if (_dragData.active)
                {
                    // Pan only if the camera is far away enough from the point of interest.
                    if (_zoomDistance >= minZoomDistanceForPanning)
                    {
                        // Moves the center by the offset between the world point grabbed at drag
                        // start and the point now under the cursor, which keeps the grabbed point
                        // under the cursor.
                        orbitCenter += _dragData.dragWorldStart - getCursorWorldPosition(_dragData.dragViewEnd);
                    }
                    else
                    {
                        // At small distances, cursor-panning is no longer allowed. Other functionality will be linked instead.
                        cursorRotation = true;
                    }

                    _dragData.active = false;
                }

                // Rotation with right mouse button panning.
                cursorRotation = cursorRotation || _orbit;
                if (cursorRotation)
                {
                    _phi += _cursorAxis.x * hSense;
                    _theta = Mathf.Clamp(_theta + _cursorAxis.y * vSense, 0.15f, Mathf.PI - 0.15f);
                }

                float sideFactor = _zoomAxis;

                // Sign-preserving power curve: a zoom axis of 0.1 with exponent 2 gives 1^2 = 1,
                // so with zoomSense 5 the distance shrinks by 5. An axis of -0.1 gives -1 and
                // grows the distance by 5.
                sideFactor = HelperFunctions.abs(Mathf.Pow(sideFactor * 10.0f, zoomSenseExponent)) * Mathf.Sign(sideFactor);

                if (HelperFunctions.abs(sideFactor) > 0.001f) // No gamepad noise?
                {
                    float zoomDistTarget = Mathf.Clamp(_zoomDistance - sideFactor * zoomSense, minMaxZoomDistance.x, minMaxZoomDistance.y);

                    // Curve the camera towards the cursor when changing zoom.
                    Ray cursorRay = _camera.ScreenPointToRay(Input.mousePosition);
                    Plane cameraPlane = new Plane(Vector3.up, orbitCenter);
                    float enter;
                    Vector3 cursorOnPlane = cameraPlane.Raycast(cursorRay, out enter) ? cursorRay.GetPoint(enter) : orbitCenter;
                    Vector3 rightPlanar = right * Vector3.Dot(right, cursorOnPlane - orbitCenter);
                    Vector3 forwardPlanar = forwardOnBoard * Vector3.Dot(forwardOnBoard, cursorOnPlane - orbitCenter);
                    // Fraction of the distance removed: zooming from 20 to 15 gives 0.25, so the
                    // center moves a quarter of the way toward the cursor's point on the plane and
                    // the zoom aims at the cursor.
                    float camScale = 1.0f - zoomDistTarget / _zoomDistance;

                    orbitCenter += rightPlanar * camScale;
                    orbitCenter += forwardPlanar * camScale;

                    _zoomDistance = zoomDistTarget;
                }

                // Limit near orbit settings.
                orbitCenter = limitCenterPos(orbitCenter);
            }

            // Applied even while input is blocked, so the easing done by setOrbitCenter shows on
            // screen.
            controlCamTrans(orbitCenter, _zoomDistance, _theta, _phi);
        }

        private void controlCamTrans(Vector3 center, float dist, float theta, float phi)
        {
            // Spherical placement, with theta measured from the up axis and phi around it. With
            // theta pi/4, phi 0 and distance 20, the camera sits about 14.14 up and 14.14 along
            // Vector3.back from the center; phi of pi/2 swings it to Vector3.left.
            _trans.position = center + dist * (Mathf.Cos(theta) * Vector3.up + Mathf.Sin(theta) * (Mathf.Sin(phi) * Vector3.left + Mathf.Cos(phi) * Vector3.back));
            _trans.LookAt(center);
        }

        private Vector3 limitCenterPos(Vector3 center)
        {
            if (_initialPos != null && maxCenterPosXZDeviation > 0.0f)
            {
                // Only x and z are limited: with initial x 0 and deviation 28, an x of 30 becomes
                // 28. Height is left unchanged.
                center.x = Mathf.Clamp(center.x, _initialPos.Value.x - maxCenterPosXZDeviation, _initialPos.Value.x + maxCenterPosXZDeviation);
                center.z = Mathf.Clamp(center.z, _initialPos.Value.z - maxCenterPosXZDeviation, _initialPos.Value.z + maxCenterPosXZDeviation);
            }

            return center;
        }

        private Vector3 getCursorWorldPosition(Vector2 cursorPos)
        {
            var cursorRay = _camera.ScreenPointToRay(cursorPos);
            var cameraPlane = new Plane(Vector3.up, orbitCenter);
            float enter;
            if (cameraPlane.Raycast(cursorRay, out enter))
            {
                return cursorRay.GetPoint(enter);
            }

            if(Application.isEditor)
            {
                Debug.LogWarning("No collision point found between cursor-ray and camera-plane!");
            }

            return orbitCenter; // If the main view plane and the camera ray are parallel or opposing.
        }

        private class DragData
        {
            public bool active;
            public Vector2 dragViewEnd;
            public Vector3 dragWorldStart;
            /// <summary>
            /// Starts at -1 so the first dragView always captures a fresh world start.
            /// </summary>
            public float timestamp = -1.0f;
        }
        private DragData _dragData = new DragData();
    }
}
