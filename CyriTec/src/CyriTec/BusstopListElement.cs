/*
 * A list row for one bus stop that shows its localized name and a two-digit position. While it is
 * dragged, it reports when the pointer moves more than one row height above or below its pivot by
 * passing itself to the drag-up or drag-down callbacks, so the owner can reorder the list. The
 * highlight object is shown only between drag begin and drag end.
 */
using CyriTec;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec {
	/// <summary>
	/// BusstopListElement.
	/// </summary>
	public class BusstopListElement : UIButton {

		#region SerializedMembers
		[SerializeField]
		private Text _busstopIndex;

		[SerializeField]
		private Text _busstopName;

		[SerializeField]
		private GameObject _highlight;
		#endregion

		private int _busstopID;

		private Action<BusstopListElement> _onDragDown;

		private Action<BusstopListElement> _onDragUp;

		public void setBusstop( int busstopID ) {
			_busstopID = busstopID;
			BusStopIDData.Item item = BusStopID.getBusstopItemData(_busstopID);
			if(item != null) {
				// Placeholder until setIndex supplies the real position.
				_busstopIndex.text = "00";
				_busstopName.text = item.readableNameLoca.localized;
			}
		}

		public void setIndex( int index ) {
			// The "00" format pads to two digits, so 3 shows as "03" while 12 stays "12".
			_busstopIndex.text = index.ToString("00");
		}

		public override void OnDrag( PointerEventData eventData ) {
			RectTransform transform = this.transform as RectTransform;
			Vector2 localPos;
			// A null camera fits a Screen Space Overlay canvas; localPos is measured from this
			// row's pivot.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, eventData.position, null, out localPos);

			// Example: for a row 40 units high, a pointer 50 units above the pivot gives 50 > 40
			// and fires drag up, while 30 fires nothing. Each drag event past the threshold fires
			// again.
			if(Mathf.Abs(localPos.y) > transform.rect.height) {
				bool up = localPos.y > 0;
				if(up) {
					if(_onDragUp != null) {
						_onDragUp(this);
					}
				} else {
					if(_onDragDown != null) {
						_onDragDown(this);
					}
				}
			}
		}

		public override void OnBeginDrag( PointerEventData eventData ) {
			base.OnBeginDrag(eventData);
			if(_highlight != null) {
				_highlight.SetActive(true);
			}
		}

		public override void OnEndDrag( PointerEventData eventData ) {
			base.OnEndDrag(eventData);
			if(_highlight != null) {
				_highlight.SetActive(false);
			}
		}

		public void registerOnDragDown( Action<BusstopListElement> del ) {
			_onDragDown += del;
		}

		public void unregisterOnDragDown( Action<BusstopListElement> del ) {
			_onDragDown -= del;
		}

		public void registerOnDragUp( Action<BusstopListElement> del ) {
			_onDragUp += del;
		}

		public void unregisterOnDragUp( Action<BusstopListElement> del ) {
			_onDragUp -= del;
		}
	}
}
