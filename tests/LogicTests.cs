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
}
