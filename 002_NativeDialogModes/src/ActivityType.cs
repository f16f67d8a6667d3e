/// <summary>
/// Values of Settings.AB_type, the A/B test group the server gives the player ("_abt"): 1 is the
/// old game, 11 and 12 are the two test groups (the developer panel in InterfaceSettings names
/// them "old", "1" and "2"). Group 12 plays for checkers: games outside tournaments take no stake
/// and pay 10 checkers per point of the winning margin (GmMaster.MakeStartBid and FinishGame), and
/// the friends screen hides the stake on its play button.
/// </summary>
public static class ActivityType
{
	public const int CHECKER = 12;
}
