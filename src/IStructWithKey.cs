/// <summary>A setting kept in an InfoManagerOf table: GenKey gives the key it is found by.</summary>
public interface IStructWithKey
{
	string GenKey();
}
