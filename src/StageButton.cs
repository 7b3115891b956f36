/*
 * Sets up a stage selection button. Uncleared stages show their number text, and cleared ones show
 * the answer sprite. The tap action is attached only when the button is not disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageButton : MonoBehaviour {
	[SerializeField] Text numberText = default;
	[SerializeField] Image displayImage = default;
	[SerializeField] Button button = default;

	internal void Init (string displayText, Sprite answerSprite, Action onTap, bool isCleard, bool isDisabled) {
		displayImage.enabled = false;
		numberText.enabled = false;

		if (!isCleard) {
			numberText.text = displayText;
			numberText.enabled = true;
		} else {
			displayImage.sprite = answerSprite;
			displayImage.enabled = true;
		}

		if (! isDisabled) {
			// Each Init call adds another listener, so calling it twice on one button runs onTap
			// twice per click.
			button.onClick.AddListener (() => onTap ());
		}
	}
}
