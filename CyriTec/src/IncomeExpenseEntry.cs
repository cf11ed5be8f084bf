/*
 * Displays one income or expense line, with the amount from the pair's first value and the reason
 * from its second, and can fade both texts.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// IncomeExpenseEntry.
/// </summary>
public class IncomeExpenseEntry : GARRETRAMonoBehaviour {

	#region SerializedMembers
	[SerializeField]
	private Text reason;

	[SerializeField]
	private Text value;
	#endregion

	private Color reasonColor;

	private Color valueColor;

	/// <summary>
	/// Colors are captured once on awake so setAlpha changes only alpha and keeps the original RGB
	/// over repeated calls.
	/// </summary>
	protected override void onAwake() {
		reasonColor = reason.color;
		valueColor = value.color;
	}

	public void fill(Pair<float, string> entry) {
		reason.text = entry.second;
		value.text = entry.first.toCurrency();
	}

	public void setAlpha(float alpha) {
		reason.color = new Color(reasonColor.r, reasonColor.g, reasonColor.b, alpha);
		value.color = new Color(valueColor.r, valueColor.g, valueColor.b, alpha);

	}
}
