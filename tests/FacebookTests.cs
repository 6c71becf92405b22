/*
 * Tests FacebookManager login and logout, with FB set up by the test so that one login succeeds as
 * fb-1.
 */
using MelriRia;
using Xunit;

public class FacebookTests : GameTest {
	[Fact]
	public void LoginCallsBackAndReportsLogoutToo() {
		StartServer();
		Player player = new Player();
		FacebookManager facebook = FacebookManager.instance;
		facebook.init();
		string result = null;

		facebook.login(player, fbResult => result = "success", fbResult => result = "failure");
		// With no login result set beforehand, the login fails and the id stays not_connected.
		Assert.Equal("failure", result);
		Assert.Equal("not_connected", facebook.getFacebookId());

		FB.SetNextLoginForTest(true, "fb-1");
		facebook.login(player, fbResult => result = "success", fbResult => result = "failure");
		Assert.Equal("success", result);
		Assert.Equal("fb-1", facebook.getFacebookId());
		RunUntil(() => Received("reportevent.php"));
		// A successful login is reported with the FACEBOOK_LOGIN tag and the Facebook id.
		Assert.Equal(("FACEBOOK_LOGIN", "fb-1"), (LastForm("reportevent.php")["event_tag"], LastForm("reportevent.php")["fbid"]));

		facebook.logout();
		Assert.Equal("not_connected", facebook.getFacebookId());
		RunUntil(() => LastForm("reportevent.php")["event_tag"] == "FACEBOOK_LOGOUT");
	}
}
