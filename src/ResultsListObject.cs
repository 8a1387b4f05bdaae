/*
 * One row of the results list. Init fills the rank, name, weight, amount and reward texts, while
 * Hilight, PlayerHilight and Disqualified recolour the row and swap its background sprite.
 * Disqualified sets a flag that makes Init keep the DNF/DNQ text in the rank field, so it has to
 * be called before Init. PlayAnimation holds the row's entry animation on its first frame until a
 * delay passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultsListObject : MonoBehaviour
{
	[SerializeField] private Text rank;
	[SerializeField] private Text player;
	[SerializeField] private Text weight;
	[SerializeField] private Text amount;
	[SerializeField] private Text reward;
	[SerializeField] private Image coinIcon;

	[SerializeField] private Image backGround;
	[Space(10)]
	[SerializeField] private Color hilightColor;
	[SerializeField] private Sprite hilightSprite;
	[Space(10)]
	[SerializeField] private Color disqualifyColor;
	[SerializeField] private Sprite disqualifySprite;

	/// <summary>
	/// Set only by Disqualified; Init reads it so it does not overwrite the rank message.
	/// </summary>
	private bool disqualified = false;

	public void Init
	(string rank, string player, string weight, string amount, string reward) 
	{
		// Each text reference is optional, and any that is missing is skipped.
		if (!this.disqualified && this.rank)
			this.rank.text = rank;
		if (this.player)
			this.player.text = player;
		if (this.weight)
			this.weight.text = weight;
		if (this.amount)
			this.amount.text = amount;
		if (this.reward)
			this.reward.text = reward;
	}

	public void PlayAnimation(float delay = 0)
	{
		this.StartCoroutine(this.WaitAnimation(delay));
	}

	private IEnumerator WaitAnimation(float delay)
	{
		Animator anim = this.GetComponent<Animator>();
		if (!anim)
			yield break;
		// A speed of 0 holds the clip at its start, so the row stays in its initial pose until the
		// delay ends.
		anim.speed = 0f;
		anim.Play("ResultListObject");
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		anim.speed = 1f;
	}

	public void Hilight()
	{
		if (this.rank)
			this.rank.color = this.hilightColor;
		if (this.player)
			this.player.color = this.hilightColor;
		if (this.weight)
			this.weight.color = this.hilightColor;
		if (this.amount)
			this.amount.color = this.hilightColor;
		if (this.reward)
			this.reward.color = this.hilightColor;
		if (this.backGround)
			this.backGround.sprite = this.hilightSprite;
	}

	public void PlayerHilight(bool disqualified, string disqualifyMessage)
	{
		this.Hilight();
		// The highlight is applied first, then the background and rank text are overridden for a
		// disqualified local player.
		if (disqualified) {
			this.backGround.sprite = this.disqualifySprite;
			this.rank.text = disqualifyMessage;
		}
	}

	public void Disqualified(string disqualifyMessage)
	{
		this.disqualified = true;
		if (this.rank) {
			this.rank.text = disqualifyMessage;
			this.rank.color = this.disqualifyColor;
		}
		if (this.player)
			this.player.color = this.disqualifyColor;
		if (this.weight)
			this.weight.color = this.disqualifyColor;
		if (this.amount)
			this.amount.color = this.disqualifyColor;
		if (this.reward)
			this.reward.color = this.disqualifyColor;
		if (this.backGround)
			this.backGround.sprite = this.disqualifySprite;
	}

	public void RemoveCoinIcon()
	{
		if (this.coinIcon)
			this.coinIcon.enabled = false;
	}
}
