/*
 * Checks that the main menu shows its START and SETTINGS buttons and is playing the menu theme.
 */
using Xunit;

[Collection("game")]
public class start {
	[Fact]
	public void the_menu_scales_in_with_its_buttons_and_music() {
		Assert.True(game.onScreen("_GUI_center_start: START"));
		Assert.True(game.onScreen("_GUI_settings: SETTINGS"));
		Assert.True(playAudio.thisScript.menuTheme.playing && playAudio.thisScript.menuTheme.src.isPlaying);
	}
}
