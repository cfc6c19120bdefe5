/*
 * Builds setting objects straight from JSON rows and checks the fields they derive, with no server
 * or scene involved.
 */
using System;
using SimpleJSON;
using Xunit;

// The settings rows that the server hands over, parsed by the game's own setting classes.
public class SettingsParsingTests
{
	[Fact]
	public void RedirectTimeSlot_ZeroDatesAreUnbounded_EndOffsetIsAdded_BadTimeIsMidnight()
	{
		// A zero date becomes DateTime.MinValue. The second argument adds 60 seconds to the end,
		// so 03:04:05 becomes 03:05:05. An unreadable end time falls back to zero.
		var open = new RedirectTimeSlot(JSON.Parse("{\"type\":2,\"start_datetime\":\"0000-00-00 00:00:00\",\"end_datetime\":\"2026-01-02 03:04:05\",\"start_time\":\"08:30:00\",\"end_time\":\"x\"}"), 60);
		Assert.Equal(2, open.type);
		Assert.Equal(DateTime.MinValue, open.startDateTime);
		Assert.Equal(new DateTime(2026, 1, 2, 3, 5, 5), open.endDateTime);
		Assert.Equal(DateTimeKind.Local, open.endDateTime.Kind);
		Assert.Equal(new TimeSpan(8, 30, 0), open.startTime);
		Assert.Equal(TimeSpan.Zero, open.endTime);
	}

	[Fact]
	public void StoreSetting_ReadsTriggerFlagAndRefreshCosts()
	{
		// A triggered value of 1 reads as true, and the refresh costs keep their order.
		var store = new StoreSetting(JSON.Parse("{\"id\":3,\"pool_id\":\"p1\",\"triggered\":1,\"start_hour\":12,\"duration\":6,\"refresh_cost_list\":[10,20,40]}"));
		Assert.True(store.triggered);
		Assert.Equal("p1", store.poolID);
		Assert.Equal(new[] { 10, 20, 40 }, store.costList);
	}
}
