/*
 * Parses one open period from JSON: an integer type and regular_day, absolute start and end
 * date-times in the format below (marked as local time), and daily start and end times of day. A
 * null node leaves every field at its default.
 */
using System;

using UnityEngine;

using SimpleJSON;


public class RedirectTimeSlot{
	public int type;
	public int regular_day;
	public DateTime startDateTime;
	public TimeSpan startTime;
	public DateTime endDateTime;
	public TimeSpan endTime;

	public RedirectTimeSlot(JSONNode node, double endTimeOffSet = 0){
		if(node != null){
			type = node["type"].AsInt;
			regular_day = node["regular_day"].AsInt;
			string format = "yyyy-MM-dd HH:mm:ss";

			// A value equal to this literal is not parsed, so the field stays at
			// DateTime.MinValue; any other string that does not fit the format makes ParseExact
			// throw.
			if("0000-00-00 00:00:00" != node["start_datetime"].Value){
				startDateTime = DateTime.SpecifyKind(DateTime.ParseExact(node["start_datetime"].Value, format, null), DateTimeKind.Local);
			}
			if("0000-00-00 00:00:00" != node["end_datetime"].Value){
				endDateTime = DateTime.SpecifyKind(DateTime.ParseExact(node["end_datetime"].Value, format, null), DateTimeKind.Local);
				// The offset applies only to a parsed end date, never to endTime.
				if(endTimeOffSet > 0){
					endDateTime = endDateTime.AddSeconds(endTimeOffSet);
				}
			}

			// A missing or unparseable time of day falls back to TimeSpan.Zero.
			if(!TimeSpan.TryParse(node["start_time"].Value, out startTime)){
				startTime = TimeSpan.Zero;
			}
			if(!TimeSpan.TryParse(node["end_time"].Value, out endTime)){
				endTime = TimeSpan.Zero;
			}
		}
	}
}
