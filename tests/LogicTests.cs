using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LogicTests
{
	[Fact]
	public void ColourCompareIsTheMeanChannelDistance()
	{
		// Game re-rolls the bot's colour while this is under 0.21.
		Assert.Equal(0f, Logic.kColorCompare(Color.red, Color.red));
		Assert.Equal(2f / 3f, Logic.kColorCompare(Color.red, Color.green), 5);
		Assert.True(Logic.kColorCompare(new Color(1f, 0.2f, 0f), new Color(0.9f, 0.3f, 0.1f)) < 0.21f);
	}

	[Fact]
	public void LoginValuesAreReadByKeyFromTheGivenIndex()
	{
		string[] reply = "Success:1001:True:_ch_cn:350:_name:Ann".Split(':');
		Assert.Equal("350", Logic.jval4key(reply, "_ch_cn", 3));
		Assert.Equal("Ann", Logic.jval4key(reply, "_name", 3));
		Assert.Equal("none", Logic.jval4key(reply, "True", 3, "none"));
	}

	[Fact]
	public void SectorsMeetAcrossAFullTurnAndChainedSectorsMergeIntoOne()
	{
		// The bot's aiming arcs (C2Collision): the same arc a turn lower still overlaps and merges.
		Vector2 lower = new Vector2(0.5f - 2 * Mathf.PI, 1.5f - 2 * Mathf.PI);
		Vector2 overlap = Logic.aOverlap(new Vector2(0f, 1f), lower);
		Assert.Equal(0.5f, overlap.x, 4);
		Assert.Equal(1f, overlap.y, 4);
		List<Vector2> merged = Logic.aMassUnion(new List<Vector2> { new Vector2(0f, 1f), lower });
		Assert.Single(merged);
		Assert.Equal(1.5f, merged[0].y, 4);

		// The first arc reaches the second only through the third: all three become one.
		merged = Logic.aMassUnion(new List<Vector2> { new Vector2(0f, 1f), new Vector2(2f, 3f), new Vector2(0.9f, 2.1f) });
		Assert.Single(merged);
		Assert.Equal(new Vector2(0f, 3f), merged[0]);
	}
}
