/*
 * Anything whose health a HealthBar follows.
 */
public interface IHealthTarget
{
    float GetCurrentHealth();
    float GetMaxHealth();
}
