/// <summary>A lock on a block (the kinds: thorns, rock, hide, bomb, trap); purifying removes it.</summary>
public class BlockLock
{
}
