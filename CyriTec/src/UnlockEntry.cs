using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Preview tile for one unlock. When it is unlocked, the lock image on top fades out and grows,
/// then is hidden.
/// </summary>
public class UnlockEntry : GARRETRAMonoBehaviour
{
#region variables
	// the image with which the unlock is represented
	[SerializeField]
	private Image displayImage;
	// the locked image on top of the display image
	[SerializeField]
	private Image lockImage;
	// the icon used for colors that can be unlocked
	[SerializeField]
	private Sprite colorUnlockIcon; 
	[SerializeField]
	private CyriTec.UIButton tooltipButton;

    // Scale speed of locked image when unlocking
	public float scaleSpeed = 1.0f;
	// Alpha blending speed of locked image when unlocking
	public float alphaBlendSpeed = 0.5f;

#endregion
	
#region functions
	public void fill(Texture2D textureToDisplay, GARRETRALocaKey tooltip)
	{
		// The sprite covers the whole texture, with a centered pivot.
		var displaySprite = Sprite.Create(textureToDisplay, new Rect(0, 0, textureToDisplay.width, textureToDisplay.height), new Vector2(0.5f, 0.5f));
		fill(displaySprite, tooltip);
	}

	public void fill(Color colorToDisplay, GARRETRALocaKey tooltip)
	{
		// Colour unlocks all share one icon, tinted with the colour. The other fills reset the
		// tint to white.
		displayImage.sprite = colorUnlockIcon;
		displayImage.color = colorToDisplay;

		tooltipButton.setTooltip(tooltip);
	}

	public void fill(ConfigData.BusModel busToDisplay, GARRETRALocaKey tooltip)
	{
		displayImage.sprite = busToDisplay.busPreview;

		tooltipButton.setTooltip(tooltip);
	}

	public void fill(Sprite spriteToDisplay, GARRETRALocaKey tooltip)
	{
		displayImage.sprite = spriteToDisplay;
		displayImage.color = Color.white;

		tooltipButton.setTooltip(tooltip);
	}

	public void showUnlockAnimation()
	{
		StartCoroutine(animateUnlock());
	}

	private IEnumerator animateUnlock()
	{
		yield return WaitForSecondsRT(2.0f);
		
		var lockColor = lockImage.color;
		// Uses unscaled time. With alpha 1 and speed 0.5 the fade takes about 1.9 s, and the scale
		// grows by about 1.9 in that time.
		while (lockColor.a > 0.05f)
		{
			// blend out
			lockColor.a -= Time.unscaledDeltaTime * alphaBlendSpeed;
			lockImage.color = lockColor;

			// scale up
			var rt = lockImage.rectTransform;
			rt.localScale += Vector.One * Time.unscaledDeltaTime * scaleSpeed;

			yield return new WaitForEndOfFrame();
		}

		// The loop stops just above 0.05, so alpha is forced to zero before the lock is hidden.
		lockColor.a = 0;
		lockImage.color = lockColor;

		// deactivate
		lockImage.gameObject.SetActive(false);
	}
#endregion
}
