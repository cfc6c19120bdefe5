/// <summary>A rock lock on a block.</summary>
public class LockRock : BlockLock
{
}
