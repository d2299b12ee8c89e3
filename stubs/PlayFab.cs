// Stand-in for the PlayFab client SDK and this title's server, cloud scripts included: the calls the game makes,
// in the SDK's callback form, answered at once, on the players kept in the file named by PLAYFAB_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
	public class PlayFabError
	{
		public string ErrorMessage;

		/// <summary>
		/// Gives only the message, where the SDK's report also puts the API endpoint before it and
		/// lists any error details.
		/// </summary>
		public string GenerateErrorReport() => ErrorMessage;
	}

	/// <summary>
	/// TitleId is never read here, while the SDK's login calls throw when no title ID is set.
	/// </summary>
	public static class PlayFabSettings { public static string TitleId; }

	public static class PlayFabClientAPI
	{
		public const int StartingChips = 1000;	// the GD a new player gets

		private class Player
		{
			public string PlayFabId, CustomId, Email, Username, Password, DisplayName;
			public int GD;
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
		}

		private class Refused : Exception { public Refused(string message) : base(message) { } }

		private static string session;

		private static void Serve<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<List<Player>, T> work)
		{
			string path = Environment.GetEnvironmentVariable ("PLAYFAB_DATA") ?? "playfab.json";
			var players = File.Exists (path) ? JsonConvert.DeserializeObject<List<Player>> (File.ReadAllText (path)) : new List<Player>();
			T result;
			try {
				result = work (players);
			} catch (Refused refused) {
				errorCallback (new PlayFabError { ErrorMessage = refused.Message });
				return;
			}
			File.WriteAllText (path, JsonConvert.SerializeObject (players));
			resultCallback (result);
		}

		private static Player Me(List<Player> players) => players.Find (p => p.PlayFabId == session) ?? throw new Refused ("Not logged in");

		private static string Valid(string value, int minLength, string what) =>
			value == null || value.Length < minLength ? throw new Refused (what + " must be at least " + minLength + " characters") : value;

		private static LoginResult SignIn(Player player)
		{
			session = player.PlayFabId;
			return new LoginResult { PlayFabId = player.PlayFabId };
		}

		private static GetUserInventoryResult Inventory(Player player) =>
			new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int> { ["GD"] = player.GD } };

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Player player = players.Find (p => p.CustomId == request.CustomId);
				if (player == null && !request.CreateAccount) {
					throw new Refused ("User not found");
				}
				if (player == null) {
					player = new Player { PlayFabId = Guid.NewGuid ().ToString ("N").Substring (0, 16).ToUpper (), CustomId = request.CustomId, GD = StartingChips };
					players.Add (player);
				}
				return SignIn (player);
			});
		}

		public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => SignIn (players.Find (p => p.Email != null && p.Email == request.Email && p.Password == request.Password)
				?? throw new Refused ("Invalid email address or password")));
		}

		public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Player me = Me (players);
				string email = Valid (request.Email, 3, "Email"), username = Valid (request.Username, 3, "Username");
				if (!email.Contains ("@")) {
					throw new Refused ("Email address is not valid");
				}
				if (players.Any (p => p.Email == email)) {
					throw new Refused ("Email address already exists");
				}
				if (players.Any (p => p.Username == username)) {
					throw new Refused ("Username not available");
				}
				me.Password = Valid (request.Password, 6, "Password");
				me.Email = email;
				me.Username = username;
				return new AddUsernamePasswordResult ();
			});
		}

		public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Player me = Me (players);
				return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { Username = me.Username,
					PrivateInfo = new UserPrivateAccountInfo { Email = me.Email }, TitleInfo = new UserTitleInfo { DisplayName = me.DisplayName } } };
			});
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => Inventory (Me (players)));
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Me (players).DisplayName = Valid (request.DisplayName, 3, "Display name");
				return new UpdateUserTitleDisplayNameResult ();
			});
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Player me = Me (players);
				request.Statistics.ForEach (s => me.Statistics[s.StatisticName] = s.Value);
				return new UpdatePlayerStatisticsResult ();
			});
		}

		/// <summary>
		/// Entries carry only a name and a value, with no Position or PlayFabId, and Version is
		/// ignored; a MaxResultsCount of 0 returns nothing, where the service reads an unset count
		/// as 10.
		/// </summary>
		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Me (players);
				return new GetLeaderboardResult { Leaderboard = players.Where (p => p.Statistics.ContainsKey (request.StatisticName))
					.OrderByDescending (p => p.Statistics[request.StatisticName]).Skip (request.StartPosition).Take (request.MaxResultsCount)
					.Select (p => new PlayerLeaderboardEntry { DisplayName = p.DisplayName, StatValue = p.Statistics[request.StatisticName] }).ToList () };
			});
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Serve (resultCallback, errorCallback, players => {
				Player me = Me (players);
				int amount = JObject.FromObject (request.FunctionParameter).Value<int> ("reduceBalance");
				if (request.FunctionName == "reduceChipsUser") {
					me.GD -= amount;
				} else if (request.FunctionName == "addChipsUser") {
					me.GD += amount;
				} else {
					throw new Refused ("Cloud script " + request.FunctionName + " not found");
				}
				return new ExecuteCloudScriptResult { FunctionResult = JsonConvert.SerializeObject (Inventory (me)) };
			});
		}
	}
}

namespace PlayFab.Json
{
	public static class JsonWrapper
	{
		public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T> (json);
	}
}

namespace PlayFab.ClientModels
{
	public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; }
	public class LoginWithEmailAddressRequest { public string Email, Password, TitleId; }
	public class LoginResult { public string PlayFabId; }
	public class AddUsernamePasswordRequest { public string Email, Password, Username; }
	public class AddUsernamePasswordResult { }
	public class GetAccountInfoRequest { }
	public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
	public class UserAccountInfo { public string Username; public UserPrivateAccountInfo PrivateInfo; public UserTitleInfo TitleInfo; }
	public class UserPrivateAccountInfo { public string Email; }
	public class UserTitleInfo { public string DisplayName; }
	public class GetUserInventoryRequest { }
	public class GetUserInventoryResult { public Dictionary<string, int> VirtualCurrency; }
	public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult { }
	public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
	public class StatisticUpdate { public string StatisticName; public int Value; }
	public class UpdatePlayerStatisticsResult { }
	public class GetLeaderboardRequest { public string StatisticName; public int StartPosition, MaxResultsCount, Version; }
	public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
	public class PlayerLeaderboardEntry { public string DisplayName; public int StatValue; }
	public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool GeneratePlayStreamEvent; }
	public class ExecuteCloudScriptResult { public object FunctionResult; }
}
