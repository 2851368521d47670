/*
 * Fills an upgrade popup from an Ability and upgrades that ability when the popup's button is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUI : MonoBehaviour
{
	[SerializeField]
	Image icon;
	[SerializeField]
	Text title;
	[SerializeField]
	Text desc;
	[SerializeField]
	Text manaLabel;
	[SerializeField]
	Text costLabel;

	Ability ability;

	/// <summary>
	/// Adds Upgrade as a listener on the shared Popup button, then shows the popup.
	/// </summary>
	public void Setup(Ability ability)
	{
		this.ability = ability;

		icon.sprite = ability.icon;
		title.text = ability.title;
		desc.text = ability.NextUpgradeDesc.ToUpper();
		manaLabel.text = ability.cost.ToString();
		costLabel.text = ability.UpgradeCost.ToString();

		Popup.button.onClick.AddListener(Upgrade);
		Popup.Show("UPGRADE", true, true);

	}

	/// <summary>
	/// Upgrades the stored ability, hides the popup and plays a coin sound.
	/// </summary>
	void Upgrade()
	{
		ability.Upgrade();
		Popup.Hide(false);
		AudioManager.instance.Play("SFX_GUI_Generic_CoinsSelect_01");
	}
}
