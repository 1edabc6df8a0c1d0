/*
 * The lines a hero selection button can show about a hero, in the order they are listed.
 */
public enum HeroDetail
{
    LEVEL,
    GPS,
    SKILL,
    POTION_SPEED
}
