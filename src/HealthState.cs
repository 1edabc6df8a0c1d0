/*
 * A hero's health as the HUD shows it. AnimatedCharacter maps health onto the states after DEAD in
 * order, so the order is the order of increasing health.
 */
public enum HealthState
{
    DEAD,
    HALF_HEALTH,
    FULL_HEALTH,
    SEMI_ARMOURED,
    ARMOURED
}
