/*
 * Drives the game as a player would, through Program.Begin, its button methods called directly and
 * PlayerLoop frames. It checks scenes, the account data kept by the PlayFab classes, leaderboard
 * text, profile panels and falling balls. Each test gets its own data file through PLAYFAB_DATA
 * and fresh objects from Begin, but static state such as PlayerPrefs and Spinner2's flags carries
 * over between tests. Parallel runs are off, as the object list, the console and the environment
 * variable belong to the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of shared/JOBS.md, each test on its own title data and fresh scene objects.
public class GameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each gets its own data file path, and the
	/// constructor points PLAYFAB_DATA at it before anything runs.
	/// </summary>
	private readonly string data = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json");

	public GameTests()
	{
		Environment.SetEnvironmentVariable ("PLAYFAB_DATA", data);
	}

	private static Login login => GameObject.Find ("LoginMain").GetComponent<Login> ();

	private static string scene => SceneManager.GetActiveScene ().name;

	private static T Part<T>() => GameObject.Find (typeof(T).Name).GetComponent<T> ();

	private static void Frames(int count = 1)
	{
		for (; count > 0; count--) {
			PlayerLoop.Frame (Program.frame);
		}
	}

	/// <summary>
	/// A fresh start, then the start button and one frame so that the Main scene's behaviours run
	/// Start.
	/// </summary>
	private static Profile Menu()
	{
		Program.Begin ();
		Part<Main> ().LoadMainMenuStart ();
		Frames ();
		return Part<Profile> ();
	}

	private static Profile Round()
	{
		Part<Main> ().Load3x3 ();
		Frames ();
		Part<Main> ().LoadMainMenuUpdate ();
		Frames ();
		return Part<Profile> ();
	}

	private static Profile Register(Profile profile, string email = "a@b.cc")
	{
		profile._emailin.text = email;
		profile._username.text = "ace";
		profile._pass.text = "secret1";
		profile.Register ();
		return profile;
	}

	[Fact]
	public void SignInMakesTheGuestAccountOnceAndLoadsIt()
	{
		Profile profile = Menu ();
		string id = login.PlayFabId;
		profile._displaynamein.text = "Ace";
		profile.UpdateName ();
		Register (profile);
		Program.Begin ();
		// Begin wipes every object but not the data file, so signing in again with the same device
		// id must find the same account with its name and login.
		Assert.Equal (new[] { id, "Ace", "a@b.cc", "ace" }, new[] { login.PlayFabId, login._displayName, login._email, login._userName });
		// No round is played, so both balances are the 1000 GD a new account gets.
		Assert.Equal (new[] { PlayFabClientAPI.StartingChips, PlayFabClientAPI.StartingChips }, new[] { login.playerServerBalance, login.gamePlayBalance });
	}

	[Theory]
	[InlineData (false, 0, "Main")]
	[InlineData (true, 0, "consent")]
	[InlineData (true, 1, "Main")]
	public void StartScreenIsLeftByConsentOnTheFirstPressOnly(bool consent, int consented, string next)
	{
		// Rows: with consent off the press goes to Main whatever the pref says; with consent on it
		// goes to the consent scene when the pref is 0 and to Main when it is 1. A second press
		// with consent flipped must land in the same scene.
		Program.Begin ();
		Main main = Part<Main> ();
		login.consent = consent;
		PlayerPrefs.SetInt ("consent", consented);
		main.LoadMainMenuStart ();
		Assert.Equal (next, scene);
		login.consent = !consent;
		main.LoadMainMenuStart ();
		Assert.Equal (next, scene);
	}

	[Fact]
	public void ConsentButtonShowsOnTheMenuWhenConsentIsSet()
	{
		Menu ();
		Assert.False (Part<Main> ().consentBut.gameObject.activeSelf);
		Program.Begin ();
		login.consent = true;
		PlayerPrefs.SetInt ("consent", 1);
		Part<Main> ().LoadMainMenuStart ();
		Frames ();
		Assert.True (Part<Main> ().consentBut.gameObject.activeSelf);
	}

	[Fact]
	public void PlaySetsTheSlotFlagAndLoads3x3()
	{
		Menu ();
		Part<Main> ().Load3x3 ();
		Assert.True (Spinner2.norm && scene == "3x3");
		Spinner2.norm = false;
		Part<Main> ().High ();
		Assert.True (Spinner2.high && !Spinner2.norm && scene == "3x3");
	}

	[Theory]
	[InlineData (1500, true, 1500)]
	[InlineData (400, true, 400)]
	[InlineData (0, true, 0)]
	[InlineData (700, false, 1000)]
	public void BackToMenuSyncsTheChipsAndPostsRealTop(int game, bool serverKnown, int server)
	{
		// Rows: with a known server balance, returning moves it to the game balance and it stays
		// after a restart, e.g. 1500; with the server balance at 0, the restart still shows 1000.
		Menu ();
		Part<Main> ().Load3x3 ();
		Spinner2.vipSlot = true;
		Frames ();
		login.gamePlayBalance = game;
		login.playerServerBalance = serverKnown ? login.playerServerBalance : 0;
		Part<Main> ().LoadMainMenuUpdate ();
		Assert.False (Spinner2.norm || Spinner2.high || Spinner2.vipSlot);
		Assert.Equal ("Main", scene);
		Assert.Equal (new[] { serverKnown ? game : 0, game }, new[] { login.playerServerBalance, login.gamePlayBalance });
		Frames ();
		Part<Main> ().GetPlayerStats ();
		// The one ranked player has no display name, so the line is "1.", two spaces and the
		// amount: 1500 gives "1.  $1,500", while "##,#" turns 0 into "1.  $".
		Assert.Equal ("1.  $" + game.ToString ("##,#") + "\n", Part<Main> ()._playerstatsText.text);
		Program.Begin ();
		Assert.Equal (server, login.playerServerBalance);
	}

	[Fact]
	public void LeaderboardShowsTheTop40InTwoColumns()
	{
		// 45 players with a RealTop of i thousand, so the top 40 run from P45 to P6: "1. P45
		// $45,000" starts the first column and "21. P25 $25,000" the second.
		File.WriteAllText (data, JsonConvert.SerializeObject (Enumerable.Range (1, 45).Select (i =>
			new { PlayFabId = "P" + i, DisplayName = "P" + i, Statistics = new Dictionary<string, int> { ["RealTop"] = i * 1000 } })));
		Menu ();
		Main main = Part<Main> ();
		main.GetPlayerStats ();
		Assert.Equal (string.Concat (Enumerable.Range (1, 20).Select (i => $"{i}. P{46 - i} ${46 - i},000\n")), main._playerstatsText.text);
		Assert.Equal (string.Concat (Enumerable.Range (21, 20).Select (i => $"{i}. P{46 - i} ${46 - i},000\n")), main._playerstatsText1.text);
		Assert.True (main.leaderBoard.activeSelf);
		main.CloseStats ();
		Assert.False (main.leaderBoard.activeSelf);

		// With the file gone no players are held, so the signed-in session is not found and the
		// leaderboard request fails; the console is captured to read what gets logged.
		File.Delete (data);
		TextWriter console = Console.Out;
		var log = new StringWriter ();
		Console.SetOut (log);
		main.GetPlayerStats ();
		Console.SetOut (console);
		Assert.StartsWith ("No Stats", log.ToString ());
	}

	[Fact]
	public void ProfileOpensThePanelOfAGuestOrARegisteredPlayer()
	{
		Profile profile = Menu ();
		Assert.Equal ("ID: " + login.PlayFabId, profile.id.text);
		Assert.Equal ("Enter username, email and password to register + Register", profile._emailout.text);
		profile.LoadProfile ();
		Assert.True (profile.profileUpdaterNew.activeSelf);
		profile.CloseProfile ();
		Assert.False (profile.profileUpdaterNew.activeSelf);

		Register (profile);
		profile = Menu ();
		Assert.Equal ("ID: " + login.PlayFabId, profile.id1.text);
		profile.LoadProfile ();
		Assert.True (profile.profileLogin.activeSelf && !profile.profileUpdaterNew.activeSelf);
		profile.CloseProfile ();
		Assert.False (profile.profileLogin.activeSelf);
	}

	[Fact]
	public void DisplayNameChangesAndStaysAfterARound()
	{
		Profile profile = Menu ();
		profile._displaynamein.text = "";
		profile.UpdateName ();
		Assert.Equal ("Display name must be at least 3 characters", profile._error.text);
		profile._displaynamein.text = "Ace";
		profile.UpdateName ();
		Assert.Equal ("Player Display Name Update Successful", profile._error.text);
		Assert.Equal ("Player Display Name: Ace", Round ()._displaynameout.text);

		profile = Register (Part<Profile> ());
		profile._displaynamein1.text = "King";
		profile.UpdateName ();
		Assert.Equal ("Player Display Name: King", Round ()._displaynameout1.text);
	}

	[Fact]
	public void RegisterAddsTheLoginAndClosesItsPanel()
	{
		File.WriteAllText (data, "[{\"PlayFabId\":\"P1\",\"Email\":\"taken@b.cc\"}]");
		Profile profile = Menu ();
		profile.LoadProfile ();
		Assert.Equal ("Email address already exists", Register (profile, "taken@b.cc")._error.text);
		Assert.Equal ("Email must be at least 3 characters", Register (profile, "")._error.text);
		Assert.Equal ("Registration Successful", Register (profile)._error.text);
		Assert.True (profile.errorButton.activeSelf);
		profile.CloseProfile ();
		Assert.False (profile.profileUpdaterNew.activeSelf);
	}

	[Fact]
	public void LoginWithEmailNamesThePlayer()
	{
		Register (Menu ());
		Profile profile = Round ();
		profile._emailin1.text = "a@b.cc";
		profile._pass1.text = "wrong12";
		profile.Login ();
		Assert.Equal ("Invalid email address or password", profile._error1.text);
		profile._pass1.text = "secret1";
		profile.Login ();
		Assert.Equal ("Login Successful", profile._error1.text);
		Assert.True (profile.userID.enabled);
		Assert.Equal ("ace Logged In", profile.userID.text);
	}

	[Fact]
	public void CloseErrorButtonHidesBothPopups()
	{
		Profile profile = Menu ();
		profile.errorButton.SetActive (true);
		profile.errorButton1.SetActive (true);
		profile.CloseErrorButton ();
		Assert.False (profile.errorButton.activeSelf || profile.errorButton1.activeSelf);
	}

	/// <summary>
	/// RGB rows indexed by the digit shown in the number object.
	/// </summary>
	private static readonly int[][] ballColours = {
		new[] { 173, 216, 230 }, new[] { 255, 236, 139 }, new[] { 255, 182, 193 }, new[] { 255, 218, 185 }, new[] { 255, 187, 255 },
		new[] { 240, 230, 140 }, new[] { 0, 238, 0 }, new[] { 135, 206, 250 }, new[] { 238, 238, 0 }, new[] { 127, 255, 212 }
	};

	[Theory]
	[InlineData ("Main", 1.7f, 10)]
	[InlineData ("Start", 0.3f, 80)]
	public void BallsRainInTheirNumbersColour(string startIn, float every, int fall)
	{
		// Rows: in Main the first ball comes after 1.7 s and falls 10 a frame; from Start it comes
		// after 0.3 s and falls 80 a frame.
		if (startIn == "Main") {
			Menu ();
		} else {
			Program.Begin ();
		}
		// At two frames short of the delay, e.g. 1.7 × 60 − 2 = 100, no ball may be out yet; three
		// more frames then pass the delay.
		Frames ((int)(every * 60) - 2);
		Assert.Null (GameObject.Find ("ballimage(Clone)"));
		Frames (3);
		for (int balls = 0; balls < 100; balls++) {
			GameObject ball;
			while ((ball = GameObject.Find ("ballimage(Clone)")) == null) {
				Frames ();
			}
			Vector2 at = ball.transform.position;
			// Its world x must lie in -550 to 549, and its parent must sit at height 275.
			Assert.InRange (at.x, -550, 549);
			Assert.Equal (275, ball.transform.parent.localPosition.y);
			Frames ();
			Assert.Equal (at.y - fall, ball.transform.position.y);
			int number = int.Parse (GameObject.Find ("number").GetComponent<TextMeshProUGUI> ().text);
			Color colour = ball.GetComponent<Image> ().color;
			Assert.Equal (ballColours[number], new[] { colour.r, colour.g, colour.b }.Select (c => (int)Math.Round (c * 255)));
			// Hidden so that Find, which skips inactive objects, returns the next clone.
			ball.SetActive (false);
		}
	}
}
