/*
 * Runs the main menu: finds the persistent Login component, routes to the 3x3 or consent scenes,
 * syncs the chip balance with PlayFab through cloud script calls, and shows a two-column
 * leaderboard. Login state is shared through the login field, which Update fills. Spinner2's
 * static mode flags are set before loading 3x3 and cleared on return to the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;

using UnityEngine.Purchasing;
using TMPro;

public class Main : MonoBehaviour
{
	/// <summary>
	/// Amount sent in the last balance cloud script call; reset to 0 once the server's GD balance
	/// comes back.
	/// </summary>
	private int valdif;

	private GameObject main;

	private Login login;

	public TextMeshProUGUI _playerstatsText, _playerstatsText1;

	public GameObject leaderBoard;

	/// <summary>
	/// Filled from index 1 to match ranks, so 40 leaderboard rows fill slots 1 to 40.
	/// </summary>
	private string[] playerstats = new string[41];

	private int[] playerstatsvalue = new int[41];

	public Button consentBut;

	private bool loginEnable;

	/// <summary>
	/// Polls each frame until an object named LoginMain exists, then caches its Login once. The
	/// other methods read login and assume this has already happened.
	/// </summary>
	void Update()
	{
		if (!loginEnable) {
			main = GameObject.Find ("LoginMain");
			if (main != null) {
				login = main.GetComponent<Login> ();
				loginEnable = true;

				if (login.consent) {
					consentBut.gameObject.SetActive (true);
				}
			}
		}
	}

	public void Load3x3()
	{
		Spinner2.norm = true;
		SceneManager.LoadScene("3x3");
	}

	public void High() {
		Spinner2.high = true;
		SceneManager.LoadScene ("3x3");
	}

	public void LoadMainMenuStart()
	{
		// gameOn makes this run once. With consent set and no stored consent flag (GetInt returns
		// 0 for a missing key), the player sees the consent scene first.
		if (!login.gameOn) {
			int consentCheck = PlayerPrefs.GetInt ("consent");
			if (login.consent && consentCheck == 0) {
				login.gameOn = true;
				SceneManager.LoadScene ("consent");
			} else {
				login.gameOn = true;
				SceneManager.LoadScene ("Main");
			}
		}
	}

	public void LoadMainMenuUpdate()
	{
		Spinner2.vipSlot = false;
		Spinner2.high = false;
		Spinner2.norm = false;

		// Syncs only when a server balance is known. Example: server 500 and play 350 sends
		// reduceChipsUser with 150; play 0 removes all 500; play 620 sends addChipsUser with 120.
		// Equal balances send nothing.
		if (login.playerServerBalance != 0) {
			if (login.gamePlayBalance == 0) {
				valdif = login.playerServerBalance;
				var request = new ExecuteCloudScriptRequest {
					FunctionName = "reduceChipsUser",
					FunctionParameter = new {reduceBalance = valdif, spinTracking = (login.spinCount - login.startSpinCount)},
					GeneratePlayStreamEvent = true
				};
				PlayFabClientAPI.ExecuteCloudScript(request, GetUserCloudInvent, login.OnLoginFailure);
			} else if (login.playerServerBalance > login.gamePlayBalance) {
				valdif = (login.playerServerBalance - login.gamePlayBalance);
				var request1 = new ExecuteCloudScriptRequest {
					FunctionName = "reduceChipsUser",
					FunctionParameter = new {reduceBalance = valdif, spinTracking = (login.spinCount - login.startSpinCount)},
					GeneratePlayStreamEvent = true
				};
				PlayFabClientAPI.ExecuteCloudScript(request1, GetUserCloudInvent, login.OnLoginFailure);
			}

			if (login.gamePlayBalance > login.playerServerBalance) {
				valdif = (login.gamePlayBalance - login.playerServerBalance);
				var request2 = new ExecuteCloudScriptRequest {
					FunctionName = "addChipsUser",
					FunctionParameter = new {reduceBalance = valdif, spinTracking = (login.spinCount - login.startSpinCount)},
					GeneratePlayStreamEvent = true
				};
				PlayFabClientAPI.ExecuteCloudScript(request2, GetUserCloudInvent, login.OnLoginFailure);
			}
		}
		// The cloud script calls are asynchronous, so this runs without waiting for their results.
		login.UpdatePlayerStatistics ();
		SceneManager.LoadScene("Main");
	}

	public void GetUserCloudInvent(ExecuteCloudScriptResult result) 
	{
		// The result is read as a user inventory. Only the GD currency is used, and both balances
		// are set to it so the next sync sees no difference.
		GetUserInventoryResult invent = PlayFab.Json.JsonWrapper.DeserializeObject<GetUserInventoryResult> (result.FunctionResult.ToString ());
		Dictionary<string, int> currency = invent.VirtualCurrency;
		foreach (KeyValuePair<string, int> cur in currency) {
			if (cur.Key == "GD") {
				login.playerServerBalance = cur.Value;
				login.gamePlayBalance = login.playerServerBalance;
				valdif = 0;
			}
		}
	}


	public void GetPlayerStats()
	{
		var statsRequest = new GetLeaderboardRequest {StatisticName = "RealTop", StartPosition = 0, MaxResultsCount = 40, Version = 0};
		PlayFabClientAPI.GetLeaderboard(statsRequest, StatsResult, StatsError);
	}

	public void StatsResult(GetLeaderboardResult result)
	{
		List<PlayerLeaderboardEntry> players = result.Leaderboard;
		// Ranks 1 to 20 go to the first text and 21 to 40 to the second. The ##,# format adds
		// group separators, so 1234567 shows as $1,234,567.
		int i = 1;
		_playerstatsText.text = string.Empty;
		_playerstatsText1.text = string.Empty;
		foreach (PlayerLeaderboardEntry player in players)
		{
			playerstats[i] = player.DisplayName;
			playerstatsvalue[i] = player.StatValue;

			if (i <= 20) {
				_playerstatsText.text += i + ". " + playerstats[i] + " " + "$" + playerstatsvalue[i].ToString ("##,#") + "\n";		
			}
			if (i > 20) {
				_playerstatsText1.text += i + ". " + playerstats[i] + " " + "$" + playerstatsvalue[i].ToString ("##,#") + "\n";		
			}
			i++;
		}
		leaderBoard.SetActive (true);
	}

	public void StatsError(PlayFabError error)
	{
		Debug.Log("No Stats");
		Debug.Log(error.GenerateErrorReport());
	}

	public void CloseStats()
	{
		leaderBoard.SetActive (false);
	}
}
