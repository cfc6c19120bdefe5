/// <summary>A bomb lock on a block.</summary>
public class LockBomb : BlockLock
{
}
