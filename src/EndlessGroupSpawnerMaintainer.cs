/// <summary>
/// A group being streamed: the group, the track percentage it starts at and the next prop to place.
/// </summary>
public class EndlessGroupSpawnerMaintainer
{
    public EndlessPropGroup group;
    public float percentage;
    public int propIndex;
}
