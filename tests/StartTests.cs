using Xunit;

public class StartTests
{
	[Fact]
	public void BootLoadsTitleLogo()
	{
		using (var game = new Game()) {
			game.Type("frames 5");
			Assert.Contains("[scene] Boot", game.output);
			Assert.Contains("[scene] TitleLogo", game.output);
			Assert.NotNull(GARRIREXRacing.service.bsConnection);
		}
	}
}
