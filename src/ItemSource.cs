/*
 * Where items come from: brewed from a blueprint, or dropped in a run.
 */
public enum ItemSource
{
    CRAFTED,
    DROPPED
}
