// GameTime's rules: the daily reset at 05:00 server time, and the clock offset it corrects only within a minute.
using System;
using Xunit;

public class GameTimeRuleTests : LoginTestBase
{
	public GameTimeRuleTests(LoginHost host) : base(host)
	{
		GameTime.Timezone = 0;
	}

	static long Unix(DateTime utc) { return (long)(utc - new DateTime(1970, 1, 1)).TotalSeconds; }

	[Fact]
	public void ResetComesAtFiveServerTime()
	{
		GameTime.ServerUnix = Unix(new DateTime(2024, 5, 4, 23, 0, 0));
		Assert.Equal("06:00:00", GameTime.GetResetTime());
		GameTime.ServerUnix = Unix(new DateTime(2024, 5, 5, 3, 0, 0));
		Assert.Equal("02:00:00", GameTime.GetResetTime());

		// a sync past 05:00 after one before it is a new day, as is one on another date; one later the same day is not
		GameTime.ServerUnix = Unix(new DateTime(2024, 5, 5, 6, 0, 0));
		Assert.True(GameTime.Instance.nextDayLogin);
		GameTime.ServerUnix = Unix(new DateTime(2024, 5, 5, 7, 0, 0));
		Assert.False(GameTime.Instance.nextDayLogin);
		GameTime.ServerUnix = Unix(new DateTime(2024, 5, 6, 6, 0, 0));
		Assert.True(GameTime.Instance.nextDayLogin);
	}

	[Fact]
	public void ClockOffsetIsCorrectedWithinAMinuteOnly()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		GameTime.ServerUnix = now - 50;
		Assert.InRange(GameTime.Instance.serverOffset, 49, 52);
		Assert.False(GameTime.Instance.checkIsNextDay());
		// answered once a sync: the next check without one says nothing
		Assert.False(GameTime.Instance.checkIsNextDay());

		// a day off is not a drift to correct: the device's day is another than the server's
		GameTime.ServerUnix = now - 86400;
		Assert.True(GameTime.Instance.checkIsNextDay());
	}
}
