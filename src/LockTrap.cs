/// <summary>A trap lock on a block.</summary>
public class LockTrap : BlockLock
{
}
