/*
 * Tracks game time as days split into a fixed number of actions, and derives the week number and
 * the days left from the day count. It also holds one weekly event, whose display name and
 * description are picked by switches. ConsumeActions spends actions one at a time and moves to the
 * next day when a day's supply runs out. The parameterless constructor draws a random event, while
 * the other constructor restores saved days, actions and an event name.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CalendarModel : ISerializableData
{
	public static uint ACTIONS_PER_DAY = 8;

	/// <summary>
	/// Takes the value ACTIONS_PER_DAY holds when the object is built; a later change to the static
	/// only shows up at the next day rollover.
	/// </summary>
	protected uint _actionsRemaining = ACTIONS_PER_DAY;
	public uint actionsRemaining
	{
		get
		{
			return _actionsRemaining;
		}
	}

	protected uint _days = 1;
	public uint days
	{
		get
		{
			return _days;
		}
	}

	public uint week
	{
		get
		{
			// Integer division puts days 1 to 6 in week 1, days 7 to 13 in week 2 and day 14 in
			// week 3.
			return 1 + days / 7;
		}
	}

	/// <summary>
	/// The days left in the week: day 1 gives 6, day 6 gives 1, day 7 gives 7, day 13 gives 1.
	/// </summary>
	public uint daysRemaining
	{
		get
		{
			return 7 - days % 7;
		}
	}

	/// <summary>
	/// The field is private but marked for Unity's serializer, so the event is stored with the rest
	/// of the model; the parameterless constructor replaces this initial value at once.
	/// </summary>
	[SerializeField]
	private WeeklyRandomEvents eventUid = WeeklyRandomEvents.FUCKING_ECONOMY;

	public CalendarModel(uint days, uint actionsRemaining, string eventUid=null)
	{
		// A null or empty name keeps the field's default event; a name that is not in
		// WeeklyRandomEvents makes Enum.Parse throw.
		if (!string.IsNullOrEmpty(eventUid))
		{
			this.eventUid = (WeeklyRandomEvents)Enum.Parse(typeof(WeeklyRandomEvents), eventUid);
		}

		this._days = days;
		this._actionsRemaining = actionsRemaining;
	}

	public CalendarModel()
	{
		// The draw must differ from the current value, so a new calendar never starts on the
		// field's default event.
		GenerateNewWeeklyEvent();
	}

	/// <summary>
	/// Loops until the draw differs from the current event, NOTHING and COUNT, so consecutive weeks
	/// never repeat. It never ends if the enum holds no other value.
	/// </summary>
	public void GenerateNewWeeklyEvent()
	{
		WeeklyRandomEvents newEventUid = eventUid;
		while(newEventUid == eventUid || newEventUid == WeeklyRandomEvents.NOTHING || newEventUid == WeeklyRandomEvents.COUNT)
		{
			newEventUid = GenericHelper.GetRandomEnum<WeeklyRandomEvents>();
		}
		eventUid = newEventUid;
	}

	public string GetWeeklyEventName()
	{
		switch(eventUid)
		{
			case WeeklyRandomEvents.PLAYA_CON:
				return "PLAYACON 2017";
			case WeeklyRandomEvents.FUCKING_ECONOMY:
				return "The president fucked up the economy, again.";
			case WeeklyRandomEvents.RUSSIAN_IMPORT:
				return "Russians contraband, AT A DISCOUNT!";
			case WeeklyRandomEvents.NOTHING_GOOD_ON_TV:
				return "There's nothing good on T.V., not even on stolen cable.";
			case WeeklyRandomEvents.PREMIUM_GAS:
				return "All the high octane gas you can drink!";
			case WeeklyRandomEvents.BLONDES_ARE_IN_THIS_WEEK:
				return "Blondes are in this week.";
		}
		// NOTHING and any value without a case fall through to this generic name.
		return "Nothing interesting this week.";
	}

	public string GetWeeklyEventDescription()
	{
		switch (eventUid)
		{
			case WeeklyRandomEvents.PLAYA_CON:
				return "The pimps are holding another conference. Gotta keep the community tight if you wanna survive in this market, I guess. All recruitable drivers are Playas, and the swag they come with is more diverse. Enemies in races will most likely be Plays, as well.";
			case WeeklyRandomEvents.FUCKING_ECONOMY:
				return "Still, every crisis is an opportunity in disguise. Store prices are at an alltime low. Both to sell, AND to purchase.";
			case WeeklyRandomEvents.RUSSIAN_IMPORT:
				return "Russians brought some contraband and are willing to sell it to you cheaply, or break your legs; You pick which of the two. All shops have Soviet type items at a 5% discount. Enemies in races are most likely babushkas, and will be stronger.";
			case WeeklyRandomEvents.NOTHING_GOOD_ON_TV:
				return "People are willing to pay more on racing entertainment. Bets on races have higher odds of winning but ompetition is more fierce because of the extra influx of money.";
			case WeeklyRandomEvents.PREMIUM_GAS:
				return "The local drugdealers thought they stole a truck of chemicals to...process. But its actually high octane gas. They where nice enough to donate it to the local races. Cars are 20% faster and less likely to explode. Or more likely, I forget which it is.";
			case WeeklyRandomEvents.BLONDES_ARE_IN_THIS_WEEK:
				return "This week, as fashion dictates, everything with or related to blondes is more interesting than everything else. Shops sell everything in yellow. Half price when repainting a car in yellow.";
		}
		// Same fallback as the name: NOTHING and values without a case get this text.
		return "Everybody's busy this week with their stupid shit. Races are still organized but the stakes are average.";
	}

	public void ConsumeActions(uint actions)
	{
		// Zero actions changes nothing; spending 10 with 8 left on day 1 reaches zero on the
		// eighth call, which gives day 2 with 8 again, and the last two calls end with 6 left.
		for (uint i = 0; i < actions; i++)
			ConsumeAction();
	}
	protected void ConsumeAction()
	{
		// A count of zero at once starts the next day and refills, so a count that starts between
		// 1 and ACTIONS_PER_DAY stays in that range between calls.
		_actionsRemaining--;
		if (_actionsRemaining == 0)
		{
			_days++;
			_actionsRemaining = ACTIONS_PER_DAY;
		}
	}
}
