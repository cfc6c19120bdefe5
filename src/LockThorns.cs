/// <summary>A thorns lock on a block.</summary>
public class LockThorns : BlockLock
{
}
