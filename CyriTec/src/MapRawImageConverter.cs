/*
 * Keeps the RawImage's uvRect set to the fraction of the scaled city map that the container
 * currently shows. A coroutine started on enable checks periodically and recomputes only when the
 * map image's scaled size or the city map's anchored position has changed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class MapRawImageConverter : GARRETRAMonoBehaviour
{
    [SerializeField]
    private RectTransform _mapContainer;
    [SerializeField]
    private RectTransform _cityMap;
    [SerializeField]
    private RectTransform _mapImage;

    private RawImage _rawImg;

    private Vector2 _curSize;
    private Vector2 _curAnchoredPos;

    protected override void onEnable()
    {
        _rawImg = GetComponent<RawImage>();

        StartCoroutine(slowUpdateCo());
    }

    private IEnumerator slowUpdateCo()
    {
        while (true)
        {
            Rect mapImageRect = _mapImage.rect;
            mapImageRect.width *= _mapImage.localScale.x;
            mapImageRect.height *= _mapImage.localScale.y;


            if (_curSize != mapImageRect.size || _curAnchoredPos != _cityMap.anchoredPosition)
            {
                _curSize = new Vector2(mapImageRect.width, mapImageRect.height);
                _curAnchoredPos = new Vector2(_cityMap.anchoredPosition.x, _cityMap.anchoredPosition.y);

                Rect uvRect = _rawImg.uvRect;

                float minX = Mathf.Abs(_curAnchoredPos.x);
                float width = _curSize.x * _cityMap.localScale.x;
                // Offsets are taken as absolute values and divided by the scaled map size. With an
                // x position of -200, width 1000, scale 1 and a container width of 250, xMin is
                // 0.2 and xMax is 0.45.
                uvRect.xMin = minX / width;
                uvRect.xMax = (minX + _mapContainer.rect.width) / width;

                float minY = Mathf.Abs(_curAnchoredPos.y);
                float height = _curSize.y * _cityMap.localScale.y;
                uvRect.yMin = (minY) / (height);
                uvRect.yMax = (minY + _mapContainer.rect.height) / (height);

                _rawImg.uvRect = uvRect;
            }

            yield return new WaitForSeconds(0.1f * GARRETRATime.timeScale);
        }
    }
}
