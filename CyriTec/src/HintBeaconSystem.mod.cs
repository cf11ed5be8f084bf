/*
 * Places screen-space hint markers over world points or screen points and keeps them positioned,
 * shown and faded each frame. showBeacon takes a pooled marker, parents it under this object's
 * RectTransform, styles its icon and optional text box, and stores a BeaconInfo under a new
 * integer ID that callers keep for setBeaconActive and removeBeacon. LateUpdate moves each marker
 * by setting its anchors to the viewport position and hides it when it is out of range, behind the
 * camera, or not in the game state it was made for. A coroutine started in onEnable removes timed
 * beacons when they expire.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HintBeaconSystem : GARRETRASingleton<HintBeaconSystem> {
	[SerializeField] private GameObject						beaconPrefab;
	[SerializeField] private BeaconDB						beaconDB;

	/// <summary>
	/// Live beacons by ID; an entry exists from showBeacon until removeBeacon returns its marker to
	/// the pool.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, BeaconInfo>	_beacons			= new System.Collections.Generic.Dictionary<int, BeaconInfo>();
	/// <summary>
	/// IDs only ever increase, so a removed ID is never handed out again and a stale ID cannot hit
	/// a newer beacon.
	/// </summary>
	private int                                             _nextFreeID                 = 0;
	/// <summary>
	/// Each entry holds an expiry time (first) and a beacon ID (second), and is polled by
	/// slowUpdateCo.
	/// </summary>
	private System.Collections.Generic.List<Pair<float,int>> _autoRemove			    = new System.Collections.Generic.List<Pair<float,int>>();
	private RectTransform									_trans;

	/// <summary>
	/// Alpha for non-UI beacons, from x (mouse far away) to y (mouse close); see LateUpdate.
	/// </summary>
	[SerializeField] private Vector2                        minMaxAlpha                 = new Vector2(0.25f, 0.9f);
	[SerializeField, Tooltip("The distance values for the respective min and max alpha values (x = min alpha distance, y = max alpha distance).")]
	private Vector2											minMaxAlphaDistance			= new Vector2(25, 3);

	[Tooltip("The offset between the beacon center and the hint text box.")]
	private Vector2                                         textBoxOffset               = new Vector2(45, -15);

	/// <summary>
	/// The same colour is used for both the icon and the pulse image.
	/// </summary>
	[SerializeField] private Color							defaultBeaconColor			= HelperFunctions.withAlpha(Color.white, 0.35f);
	[SerializeField] private Color							uiBeaconColor				= HelperFunctions.withAlpha(Color.red, 0.35f);

	/// <summary>
	/// Returns null when no instance exists, so callers reading a sprite from it need the system to
	/// be alive.
	/// </summary>
	public static										BeaconDB beacons		{ get { return ( inst != null ) ? inst.beaconDB : null; } }

	private class BeaconInfo {
		public Transform parent;
		public Vector3 offset;
		public float sqrRange;
		public RectTransform obj;
		public RectTransform textBox;
		public bool isUIHint;
		public GameMainState creationState;
		public bool show;

		/// <summary>
		/// The offset is added to the parent's world position without rotation. With no parent, or
		/// a destroyed one (which compares equal to null in Unity), the offset is used as an
		/// absolute position. For UI hints this value is read as screen coordinates.
		/// </summary>
		public Vector3 getPos() {
			return ( parent != null ) ? parent.position + offset : offset;
		}
	}
	[System.Serializable]
	public class BeaconDB {
		public Sprite					interact;
		public Sprite					look;
		public Sprite					goTo;
		public Sprite					uiHint;
	}

	/// <summary>
	/// Returns the new beacon ID, or -1 if the pooled instance has no RectTransform. A null sprite
	/// disables the icon and pulse and leaves only the text. A duration of zero or less means the
	/// beacon stays until removed. When visibleInState is null, the current game state is captured,
	/// so the beacon shows only while that state is current. Range is stored squared so LateUpdate
	/// can compare it with squared distances.
	/// </summary>
	public int showBeacon( Sprite beacon, Transform parent, Vector3? offset = default(Vector3?), bool uiHint = false, float duration = -1f, GARRETRALocaKey? text = default(GARRETRALocaKey?), bool textOnLeftSite = false, GameMainState visibleInState = null, float range = 25.0f, float sizeFactor = 1f ) {
		RectTransform marker = ObjectPoolController.Instantiate( this.beaconPrefab ).transform as RectTransform;
		if ( !marker ) {
			Debug.LogError( "Error instantiating hint beacon!", gameObject );
			return -1;
		}
		BeaconInfo beaconInfo = new BeaconInfo() {
			obj = marker,
			parent = parent,
			offset = ( offset != null ) ? offset.Value : Vector.Zero,
			isUIHint = uiHint,
			creationState = ( visibleInState == null ) ? GARRETRASingleton<GameSessionManager>.inst.getCurrentState() : visibleInState,
			sqrRange = HelperFunctions.squared( range ),
			show = true
		};
		// Post-increment: the first beacon gets ID 0 and the counter moves to 1.
		int markerID = this._nextFreeID++;
		marker.localScale = Vector.One * sizeFactor;
		this._beacons[markerID] = beaconInfo;
		// worldPositionStays is false, so the marker is laid out in this canvas's space and its
		// anchors map to viewport fractions of this rect.
		marker.SetParent( this._trans, false );
		HintBeacon beacone = marker.GetComponent<HintBeacon>();
		if ( beacone != null ) {
			if( beacon == null ) {
				if ( beacone.beacon ) {
					beacone.beacon.enabled = false;
				}
				if ( beacone.pulse ) {
					beacone.pulse.enabled = false;
				}
			}
			else {
				if ( beacone.beacon ) {
					beacone.beacon.sprite = beacon;
					beacone.beacon.color = !uiHint ? this.defaultBeaconColor : this.uiBeaconColor;
				}
				if ( beacone.pulse ) {
					beacone.pulse.color = !uiHint ? this.defaultBeaconColor : this.uiBeaconColor;
				}
			}
			if ( text != null ) {
				beacone.textBox.SetActive( true );
				if ( beacone.text ) {
					beacone.text.text = text.Value.localized;
					// Text on the left is right-aligned, and the pivot and mirrored x offset below
					// keep the box on that side. For example, with the offset (45, -15) a
					// left-side box sits at (-45, -15) with pivot (1, 1).
					beacone.text.alignment = ( !textOnLeftSite ) ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
					LayoutRebuilder.MarkLayoutForRebuild( beacone.text.rectTransform );
				}
				this._beacons[markerID].textBox = beacone.textBox.transform as RectTransform;
				if ( this._beacons[markerID].textBox != null ) {
					this._beacons[markerID].textBox.pivot = new Vector2( ( !textOnLeftSite ) ? 0f : 1f, 1f );
					this._beacons[markerID].textBox.anchoredPosition = new Vector2( ( !textOnLeftSite ) ? this.textBoxOffset.x : -this.textBoxOffset.x, this.textBoxOffset.y );
					if ( this._beacons[markerID].isUIHint ) {
						this.clampTransformInsideScreen( this._beacons[markerID].textBox );
					}
				}
			}
			else {
				beacone.textBox.SetActive( false );
			}
		}
		if ( duration > 0f ) {
			// Expiry is Time.time plus duration scaled by GARRETRATime.timeScale; for example, a 3
			// s duration at time 10 with a scale of 1 expires at 13.
			this._autoRemove.Add( new Pair<float, int>( Time.time + duration * GARRETRATime.timeScale, markerID ) );
		}
		return markerID;
	}

	public void setBeaconActive ( int id, bool on ) {
		BeaconInfo beaconInfo;
		if ( this._beacons.TryGetValue( id, out beaconInfo ) ) {
			beaconInfo.show = on;
		}
	}

	/// <summary>
	/// Unknown IDs are ignored, so removing twice, or removing before the timed entry fires, does
	/// nothing further. The timed entry is left in _autoRemove and is dropped later when it
	/// expires.
	/// </summary>
	public void removeBeacon( int id ) {
		BeaconInfo beaconInfo;
		if ( this._beacons.TryGetValue( id, out beaconInfo ) ) {
			if ( beaconInfo.obj ) {
				ObjectPoolController.Destroy( beaconInfo.obj.gameObject );
			}
			this._beacons.Remove( id );
		}
	}

	protected override void onAwake () {
		base.onAwake ();
		// Only the instance that became the singleton caches its RectTransform, and showBeacon
		// parents markers to it.
		if ( inst == this ) {
			this._trans = this.transform as RectTransform;
		}
	}

	protected override void onEnable() {
		StartCoroutine( slowUpdateCo() );
	}

	/// <summary>
	/// Expired entries are checked roughly every 0.1 s, so a beacon can outlive its duration by up
	/// to that amount.
	/// </summary>
	private IEnumerator slowUpdateCo() {
		while ( true ) {
			for ( int i = 0; i < _autoRemove.Count; i++ ) {
				if ( _autoRemove[i].first < Time.time ) {
					removeBeacon( _autoRemove[i].second );
					// Decrementing i after RemoveAt makes the next pass read the entry that slid
					// into this slot instead of skipping it.
					_autoRemove.RemoveAt( i-- );
				}
			}

			yield return WaitForSecondsRT(0.1f);
		}
	}

	private void LateUpdate() {
		if ( this._beacons.Count == 0 ) {
			return;
		}
		if ( GARRETRASingleton<GameSessionManager>.inst == null ) {
			return;
		}

		Camera mainCamera = GARRETRACamera.main;

		if ( mainCamera == null ) {
			return;
		}

		Vector3 cameraPos = mainCamera.transform.position;
		GameMainState currentGameState = GARRETRASingleton<GameSessionManager>.inst.getCurrentState();
		// A beacon is shown only if all of these hold: Registry.bosScreenPlaying is false, its
		// show flag is set, the current state equals its creation state, and, for non-UI beacons,
		// it is in front of the camera (viewPos.z > 0) within sqrRange of the camera. UI beacons
		// skip the camera test.
		foreach ( BeaconInfo beaconInfo in this._beacons.Values ) {
			Vector3 beaconPos = beaconInfo.getPos();
			Vector3 viewPos = !beaconInfo.isUIHint ? mainCamera.WorldToViewportPoint( beaconPos ) : mainCamera.ScreenToViewportPoint( beaconPos );

			bool activateBeacon = !Registry.bosScreenPlaying;
			if ( activateBeacon ) {
				activateBeacon = beaconInfo.show && currentGameState == beaconInfo.creationState;
			}
			if ( activateBeacon ) {
				if ( beaconInfo.isUIHint ) {
					activateBeacon = true;
				}
				else {
					activateBeacon = viewPos.z > 0f && ( ( cameraPos - beaconPos ).sqrMagnitude <= beaconInfo.sqrRange );
				}
			}

			if ( activateBeacon ) {
				RectTransform beaconTrans = beaconInfo.obj;
				// Setting anchorMin and anchorMax to the same viewport point pins the marker
				// there; the viewport z component is dropped when it is converted to a Vector2.
				beaconTrans.anchorMin = beaconInfo.obj.anchorMax = viewPos;
				beaconInfo.obj.gameObject.SetActive( true );
				if ( beaconInfo.isUIHint && beaconInfo.textBox ) {
					this.clampTransformInsideScreen( beaconInfo.textBox );
				}
			}
			else {
				beaconInfo.obj.gameObject.SetActive( false );
			}

			// Alpha is updated even while the marker is hidden.
			if ( !beaconInfo.isUIHint ) {
				CanvasGroup canvasGroup = beaconInfo.obj.GetComponent<CanvasGroup>();
				if ( canvasGroup != null ) {
					Vector3 mouseDiff = beaconInfo.obj.position - Input.mousePosition;
					// Squared pixel distances are used, so the fade is not linear in distance.
					// With the defaults (25, 3), the range is 625 - 9 = 616. A mouse 15 px away
					// gives (225 - 9) / 616 ≈ 0.35, so t ≈ 0.65 and alpha ≈ 0.25 + 0.65 · 0.65 ≈
					// 0.67. At 3 px or closer alpha is 0.9, and at 25 px or more it is 0.25.
					float sqrDist = Mathf.Max( 0, mouseDiff.sqrMagnitude - HelperFunctions.squared(minMaxAlphaDistance.y) );
					float distRange = HelperFunctions.squared(minMaxAlphaDistance.x) - HelperFunctions.squared(minMaxAlphaDistance.y);
					float t = 1f - Mathf.Clamp01( sqrDist / distRange );
					canvasGroup.alpha = Mathf.Clamp01( this.minMaxAlpha.x + t * (this.minMaxAlpha.y - this.minMaxAlpha.x) );
				}
			}
		}
	}

	/// <summary>
	/// Moves the rect by xMin − xMax and yMin − yMax of the rect returned by
	/// calculateScreenOverlap, then marks the layout for rebuild. UI text boxes are re-clamped
	/// every frame because their content or position can change.
	/// </summary>
	private void clampTransformInsideScreen( RectTransform trans ) {
		Vector2 anchoredPos = trans.anchoredPosition;
		Rect screenOverlap = HelperFunctions.calculateScreenOverlap( trans );
		anchoredPos.x += screenOverlap.xMin - screenOverlap.xMax;
		anchoredPos.y += screenOverlap.yMin - screenOverlap.yMax;
		trans.anchoredPosition = anchoredPos;
		LayoutRebuilder.MarkLayoutForRebuild( trans );
	}

}
