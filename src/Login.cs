/*
 * Signs the device in as a guest when its object starts, keyed on the device identifier and making
 * the account if none exists. On success it sends two separate requests, one for account info and
 * one for inventory, filling the name fields from the first and both chip balances from the
 * second; any failure only logs the error report. DontDestroyOnLoad keeps the object through scene
 * loads, and UpdatePlayerStatistics posts gamePlayBalance as the RealTop statistic.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// On LoginMain, kept across scenes: signs the device's player in as a guest and holds the account and its chips.
/// </summary>
public class Login : MonoBehaviour
{
	public string PlayFabId, _displayName, _email, _userName;

	public int playerServerBalance, gamePlayBalance;

	public bool consent, gameOn;

	public int spinCount, startSpinCount;

	void Start()
	{
		DontDestroyOnLoad (gameObject);
		var request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
		PlayFabClientAPI.LoginWithCustomID (request, OnLoginSuccess, OnLoginFailure);
	}

	void OnLoginSuccess(LoginResult result)
	{
		PlayFabId = result.PlayFabId;
		PlayFabClientAPI.GetAccountInfo (new GetAccountInfoRequest (), GetAccountInfo, OnLoginFailure);
		PlayFabClientAPI.GetUserInventory (new GetUserInventoryRequest (), GetInventory, OnLoginFailure);
	}

	void GetAccountInfo(GetAccountInfoResult result)
	{
		_displayName = result.AccountInfo.TitleInfo.DisplayName;
		_email = result.AccountInfo.PrivateInfo.Email;
		_userName = result.AccountInfo.Username;
	}

	void GetInventory(GetUserInventoryResult result)
	{
		// A reply without a GD entry throws here and leaves both balances as they were.
		playerServerBalance = result.VirtualCurrency ["GD"];
		gamePlayBalance = playerServerBalance;
	}

	public void OnLoginFailure(PlayFabError error)
	{
		Debug.Log (error.GenerateErrorReport ());
	}

	public void UpdatePlayerStatistics()
	{
		var request = new UpdatePlayerStatisticsRequest {
			Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "RealTop", Value = gamePlayBalance } }
		};
		PlayFabClientAPI.UpdatePlayerStatistics (request, result => { }, OnLoginFailure);
	}
}
