/// <summary>
/// Summon methods: Basic 0, Free 1, Ticket 2.
/// </summary>
public enum SummonMethod
{
    Basic = 0,
    Free = 1,
    Ticket = 2
}
