using UnityEngine;
using UnityEngine.UI;
using CyriTec;
using System;

namespace CyriTec {
	/// <summary>
	/// BusstopButton is a UI object to represent a busstop in a UI.
	/// </summary>
	public class BusstopButton : UIButton {

		#region SerializeMembers
		[SerializeField]
		private Text _insideLabel;

		[SerializeField]
		private GameObject _outsideLabelTop;

		[SerializeField]
		private GameObject _outsideLabelBottom;
		#endregion

		private SmartBusstop _busstop;

		private BusStopID _busstopID;

		private RectTransform _rectTrans;

		/// <summary>
		/// Null means the label state is unknown, so the next setLabelVisibility always applies.
		/// </summary>
		private bool? _labelsVisible;

		private RectTransform RectTrans {
			get {
				if(_rectTrans == null) {
					_rectTrans = GetComponent<RectTransform>();
				}
				return _rectTrans;
			}
		}

		protected override void onAwake() {
			base.onAwake();
			// Seeded from the prefab's label state so setLabelVisibility can skip calls that
			// change nothing.
			_labelsVisible = _outsideLabelBottom.activeSelf || _outsideLabelTop.activeSelf;
		}

		/// <summary>
		/// Description:
		/// Sets the busstop. This method will also refresh the displayed name of the busstop from
		/// the given data of the busstop itself. On top of that, labels will be refreshed by using this method.
		/// </summary>
		/// <param name="busstop">Busstop.</param>
		/// <param name="color">Color.</param>
		public void setBusstop( SmartBusstop busstop, Color? color = null ) {
			
			_busstop = busstop;

			_busstopID = busstop.getBusstopID();

			string busstopName = string.Empty;

			busstopName += BusStopID.getBusstopItemData(_busstopID.getID()).readableNameLoca.localized;

			bool isBottom = busstop.getBusstopID().isUITextAtBottom();

			// Only one outside label carries the name; the other is hidden.
			GameObject outerLabelToUse = !isBottom ? _outsideLabelTop : _outsideLabelBottom;

			outerLabelToUse.GetComponentInChildren<Text>().text = busstopName;
			_outsideLabelTop.SetActive(!isBottom);
			_outsideLabelBottom.SetActive(isBottom);
			_labelsVisible = true;

			// Cleared here; setIndex fills it when the stop is part of a route.
			_insideLabel.text = string.Empty;

			if(color != null) {
				setColor((Color)color);
			} else {
				int districtID = (int)_busstopID.getDistrict();
				// Wraps district IDs onto the palette, e.g. with 5 colours district 7 uses colour
				// 2. The palette must not be empty.
				int colorID = districtID % Config.data.districtColorByID.Count;
				Color c = Config.data.districtColorByID[colorID];
				setColor(c);
			}
		}

		/// <summary>
		/// Description:
		/// Sets the color of the background depending on the district the busstop
		/// belongs to.
		/// </summary>
		/// <param name="color">Color.</param>
		public void setColor(Color color) {
			Button b = GetComponent<Button>();
			if(b != null) {
				var colorBlock = b.colors;

				// Highlighted adds 0.2 to each channel and pressed subtracts it, alpha unchanged:
				// (0.5, 0.4, 0.3) gives (0.7, 0.6, 0.5) and (0.3, 0.2, 0.1).
				var diffColor = new Color(0.2f, 0.2f, 0.2f, 0);

				colorBlock.normalColor = (color);
				colorBlock.highlightedColor = (color + diffColor);
				colorBlock.pressedColor = (color - diffColor);
				b.colors = colorBlock;
			}
		}

		/// <summary>
		/// Description:
		/// Sets the position of the button in a given UI.
		/// </summary>
		/// <param name="position">Position.</param>
		public void setPosition( Vector3 position ) {
			if(RectTrans != null) {
				// Both anchors at the same point make anchoredPosition a plain offset from that
				// point in the parent.
				RectTrans.anchorMin = (Vector.Zero2);
				RectTrans.anchorMax = (Vector.Zero2);
				// World x and z become UI x and y; the height is dropped.
				RectTrans.anchoredPosition = new Vector2(position.x, position.z);
			}
		}

		/// <summary>
		/// Description:
		/// Gets the position of this button in a given rect object.
		/// </summary>
		/// <returns>The anchored position.</returns>
		public Vector2 getAnchoredPosition() {
			return RectTrans.anchoredPosition;
		}

		/// <summary>
		/// Description:
		/// Sets the parent of this button to another UI object.
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="position">Position.</param>
		public void setParent( RectTransform parent, Vector3? position ) {
			if(RectTrans != null) {
				// With worldPositionStays false the local layout values are kept.
				RectTrans.SetParent(parent, false);
				if(position != null) {
					setPosition((Vector3)position);
				}
			}
		}

		/// <summary>
		/// Description:
		/// Sets the value of an integer index as a substring of
		/// the busstop label in case this is part of a route.
		/// </summary>
		/// <param name="index">Index.</param>
		public void setIndex( int index = -1 ) {
			// Numbering starts at 1; zero or a negative index shows no number.
			_insideLabel.text = index > 0 ? index.ToString() : string.Empty;
		}

		/// <summary>
		/// Description:
		/// Gets the busstop linked to this button.
		/// </summary>
		/// <returns>The busstop.</returns>
		public SmartBusstop getBusstop() {
			return _busstop;
		}

		/// <summary>
		/// Description:
		/// Gets the BusstopID of the linked busstop.
		/// </summary>
		/// <returns>The busstop ID.</returns>
		public BusStopID getBusstopID() {
			return _busstopID;
		}

		/// <summary>
		/// Description:
		/// Determines whether the name above or below of the marker is visible,
		/// based on the value of the visible parameter.
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void setLabelVisibility( bool visible ) {
			// Visibility switches both outside labels together, unlike setBusstop, which shows
			// only one of them.
			if(_labelsVisible == null || (bool)_labelsVisible != visible) {
				_labelsVisible = visible;
				_outsideLabelBottom.SetActive(_labelsVisible == true);
				_outsideLabelTop.SetActive(_labelsVisible == true);
			}
		}
	}
}
