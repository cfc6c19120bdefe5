/// <summary>A hide lock on a block.</summary>
public class LockHide : BlockLock
{
}
