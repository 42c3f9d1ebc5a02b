/*
 * Runner-specific Facebook contract for init, config, login and logout, invites, sharing results
 * and awards, and permission queries. It reports outcomes through events and flags rather than
 * return values, except Login and GetAvailablePermissions, which return tasks.
 */
using System;
using System.Collections.Generic;
using RalneVan;
using RalneVan.Facebook;
using RalneVan.Leaderboards;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Contests;


public interface IRunnerFacebookHelper
{
	void SendAppInvite(Action<bool> onComplete);

	IFacebookRequestTask Login();
	void Logout();
	void ShareContestResult(string contestTitle, IScore score, ContestRatingRewardInfo reward);
	void Init();
	void Configure(params IConfigTable[] configTables);
	void ShareRecord(int points);
	void ShareNewCharacter(string characterId);
	void ShareAward(string awardNameKey);
	ITask<Dictionary<string, object>> GetAvailablePermissions();

	event Action<bool> PostingFinished;
	event Action AvatarLoaded;
	event Action LoggedIn;
	event Action<string> LoginFailed;

	bool IsLoggedIn { get; }
	bool IsInited { get; }
}
