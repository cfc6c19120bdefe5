// RandomTable's rules: the same source gives the same sequence of each key, Next(min, max) stays in
// [min, max), and NextSuccess(key, max, percent) succeeds on a draw of Next(max) up to percent.
using System.Linq;
using Xunit;

public class RandomTableTests
{
	const string Source = "battle-7f3a-2019-10-04T12:00:00Z#stage:1-3#user:1001";

	static int[] Draws(RandomTable table, string key, int count)
	{
		return Enumerable.Range(0, count).Select(i => table.Next(key)).ToArray();
	}

	[Fact]
	public void KeySequenceRepeatsFromSameSource()
	{
		RandomTable a = new RandomTable(Source);
		RandomTable b = new RandomTable(Source);
		int[] attack = Draws(a, RandomTable.RT_KEY_ATTACK, 3000);
		Assert.Equal(attack, Draws(b, RandomTable.RT_KEY_ATTACK, 3000));
		// another key of the same table, and the same key from another source, run differently
		Assert.NotEqual(attack.Take(50), Draws(a, RandomTable.RT_KEY_HIT, 50));
		Assert.NotEqual(attack.Take(50), Draws(new RandomTable(Source + "!"), RandomTable.RT_KEY_ATTACK, 50));
		// drawing other keys between does not move this key's sequence
		RandomTable c = new RandomTable(Source);
		int[] mixed = Enumerable.Range(0, 100).Select(i => { c.Next(RandomTable.RT_KEY_MISS); return c.Next(RandomTable.RT_KEY_ATTACK); }).ToArray();
		Assert.Equal(attack.Take(100), mixed);
		// the sequence wraps after its 2048 values
		Assert.Equal(attack.Take(100), attack.Skip(2048).Take(100));
	}

	[Fact]
	public void NextMinMaxStaysInRange()
	{
		RandomTable t = new RandomTable(Source);
		int[] draws = Enumerable.Range(0, 4096).Select(i => t.Next(-5, 7, RandomTable.RT_KEY_TARGET)).ToArray();
		Assert.All(draws, d => Assert.InRange(d, -5, 6));
		Assert.Contains(-5, draws);
		Assert.Contains(6, draws);
	}

	[Fact]
	public void NextSuccessFollowsItsPercent()
	{
		RandomTable t = new RandomTable(Source);
		RandomTable twin = new RandomTable(Source);
		int hits = 0;
		for (int i = 0; i < 2048; i++)
		{
			bool success = t.NextSuccess(RandomTable.RT_KEY_CRIT, 100, 30f);
			Assert.Equal(twin.Next(100, RandomTable.RT_KEY_CRIT) <= 30, success);
			if (success) hits++;
		}
		Assert.InRange(hits, 2048 * 25 / 100, 2048 * 38 / 100);
		Assert.True(Enumerable.Range(0, 200).All(i => t.NextSuccess(RandomTable.RT_KEY_BLOCK, 100, 99f)));
		Assert.True(Enumerable.Range(0, 200).All(i => !t.NextSuccess(RandomTable.RT_KEY_BLOCK, 100, -1f)));
	}
}
