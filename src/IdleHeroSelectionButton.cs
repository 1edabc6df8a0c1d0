/*
 * One entry in the hero picker. Setup stores the character and the callback to run when it is
 * chosen, and shows its sprite and name, or NONE for a null character. It also builds detailInfo,
 * a newline-separated text with one line per requested HeroDetail in enum order. Click selects
 * this entry in the picker, and CallProceedCallback hands the character to the stored callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IdleHeroSelectionButton : MonoBehaviour
{
	public string detailInfo { get; private set; }
	public Character character { get; private set; }
	public Image hero;
	public Text heroName;
	public Image buttonBg;
	public Sprite normalSprite;
	public Sprite activeSprite;

	private Action<Character> proceedCallback;

	public void Setup(Character character, Action<Character> proceedCallback, params HeroDetail[] details)
	{
		this.character = character;
		this.proceedCallback = proceedCallback;

		if (character == null)
		{
			hero.gameObject.SetActive(false);
			heroName.text = "NONE";
			detailInfo = string.Empty;
		}
		else
		{
			hero.sprite = character.spriteInfo.sprite;
			hero.gameObject.SetActive(true);
			heroName.text = character.displayName;

			bool first = true;
			detailInfo = string.Empty;

			// Sorting by enum value keeps the line order fixed whatever the argument order; a
			// duplicated detail gives a repeated line.
			foreach (HeroDetail detail in details.OrderBy(x =>x))
			{
				if (!first)
				{
					detailInfo += "\n";
				}

				first = false;

				switch (detail)
				{
					case HeroDetail.LEVEL:
						detailInfo += "Level " + new CharacterSnapshot(character).upgradeLevel;
						break;
					case HeroDetail.GPS:
						detailInfo += IdleManager.instance.GetGoldPerMinute(character.shortCode) + " gold per minute";
						break;
					case HeroDetail.SKILL:
						detailInfo += "Skill " + new CharacterSnapshot(character).skill;
						break;
					case HeroDetail.POTION_SPEED:
						// Skill is divided by four times the highest level to get the point where
						// the craft-time curve is sampled; a curve value of 0.8 gives (1/0.8 - 1)
						// * 100 = 25, shown as +25 % speed.
						int maxPossibleLevel = CharacterManager.MaxPossibleLevel() * 4;
						float heroSkillProgression = (float)new CharacterSnapshot(character).skill / maxPossibleLevel;
						float potionCraftTime = GlobalConfig.instance.data.craftTimes.Evaluate(heroSkillProgression);
						detailInfo += "+" + (int)((1f/potionCraftTime - 1) * 100) + " % speed";
						break;
				}
			}
		}
	}

	public void CallProceedCallback()
	{
		proceedCallback(character);
	}

	public void Click()
	{
		// Turning tracking off keeps Update from overriding the clicked choice on the next frame.
		UIManager.instance.heroSelection.ToggleDragUpdateEnabled(false);
		UIManager.instance.heroSelection.SelectCharacter(this, character);
	}

	public void ToggleHighlight(bool highlighted)
	{
		buttonBg.sprite = highlighted ? activeSprite : normalSprite;
	}
}
