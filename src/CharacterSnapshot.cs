/// <summary>
/// Holds a character's combat stats after upgrades. The constructor and DeriveStats reset damage
/// and health to the character's base values and zero skill and luck. UpgradeManager then applies
/// upgrades to this snapshot and supplies its upgrade level. DeriveLevel turns the upgraded stats
/// back into a level.
/// </summary>
public class CharacterSnapshot
{
	public Character character { get; private set; }

	public int damage;
	public int maxHealth;
	public int upgradeLevel;

	public int skill;
	public int luck;

	public const int MAX_LEVEL = 100;
	const int ATTACK_PER_LEVEL = 10;
	const int HEALTH_PER_LEVEL = 100;

	public CharacterSnapshot(Character character)
	{
		this.character = character;
		DeriveStats();
	}

	public void DeriveStats()
	{
		// With no character, the stats stay at their current values.
		if (character == null) return;

		damage = character.attack;
		maxHealth = character.hitpoints;

		skill = 0;
		luck = 0;

		UpgradeManager.instance.ApplyUpgrades(this);
		upgradeLevel = UpgradeManager.instance.GetUpgradeLevel(character.shortCode);
	}

	public int DeriveLevel()
	{
		// Each stat level is its gain over base divided with truncation, plus one. For example,
		// damage at base gives 1 and health 250 above base gives 3, so the result is (1+3)/2 = 2.
		int attackLevels = (damage - character.attack) / ATTACK_PER_LEVEL + 1;
		int healthLevels = (maxHealth - character.hitpoints) / HEALTH_PER_LEVEL + 1;
		return (attackLevels + healthLevels) / 2;
	}
}
