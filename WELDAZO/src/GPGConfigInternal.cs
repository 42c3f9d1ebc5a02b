/// <summary>
/// Second set of Play Games identifiers that repeats every constant name in GPGConfig, 45
/// achievements and the maximum-score leaderboard, so code can switch between the two classes
/// without renaming anything. Each value matches its GPGConfig counterpart except for an added
/// INTERNAL segment, so the two sets never share an identifier. As in GPGConfig, every achievement
/// family has bronze, silver and gold entries. The values are const and are compiled into each
/// calling assembly, so editing one requires the callers to be rebuilt. When a constant is added or
/// renamed in one class, the other must be changed to match, or code that switches between them
/// will fail to compile.
/// </summary>
public static class GPGConfigInternal {
 	public const string achievement_referee_silver = "GPG_INTERNAL_ACHIEVEMENT_REFEREE_SILVER_ID";
	public const string achievement_invulnerable_runner_gold = "GPG_INTERNAL_ACHIEVEMENT_INVULNERABLE_RUNNER_GOLD_ID";
	public const string achievement_enter_the_match_bronze = "GPG_INTERNAL_ACHIEVEMENT_ENTER_THE_MATCH_BRONZE_ID";
	public const string achievement_football_player_gold = "GPG_INTERNAL_ACHIEVEMENT_FOOTBALL_PLAYER_GOLD_ID";
	public const string achievement_team_builder_bronze = "GPG_INTERNAL_ACHIEVEMENT_TEAM_BUILDER_BRONZE_ID";
	public const string achievement_eternal_runner_silver = "GPG_INTERNAL_ACHIEVEMENT_ETERNAL_RUNNER_SILVER_ID";
	public const string achievement_enter_the_match_gold = "GPG_INTERNAL_ACHIEVEMENT_ENTER_THE_MATCH_GOLD_ID";
	public const string achievement_team_builder_gold = "GPG_INTERNAL_ACHIEVEMENT_TEAM_BUILDER_GOLD_ID";
	public const string achievement_football_player_silver = "GPG_INTERNAL_ACHIEVEMENT_FOOTBALL_PLAYER_SILVER_ID";
	public const string achievement_medic_silver = "GPG_INTERNAL_ACHIEVEMENT_MEDIC_SILVER_ID";
	public const string achievement_coin_counter_gold = "GPG_INTERNAL_ACHIEVEMENT_COIN_COUNTER_GOLD_ID";
	public const string achievement_trainer_bronze = "GPG_INTERNAL_ACHIEVEMENT_TRAINER_BRONZE_ID";
	public const string achievement_eternal_runner_gold = "GPG_INTERNAL_ACHIEVEMENT_ETERNAL_RUNNER_GOLD_ID";
	public const string achievement_eternal_runner_bronze = "GPG_INTERNAL_ACHIEVEMENT_ETERNAL_RUNNER_BRONZE_ID";
	public const string achievement_mission_master_silver = "GPG_INTERNAL_ACHIEVEMENT_MISSION_MASTER_SILVER_ID";
	public const string achievement_coin_counter_bronze = "GPG_INTERNAL_ACHIEVEMENT_COIN_COUNTER_BRONZE_ID";
	public const string achievement_invulnerable_runner_bronze = "GPG_INTERNAL_ACHIEVEMENT_INVULNERABLE_RUNNER_BRONZE_ID";
	public const string achievement_referee_bronze = "GPG_INTERNAL_ACHIEVEMENT_REFEREE_BRONZE_ID";
	public const string achievement_medic_bronze = "GPG_INTERNAL_ACHIEVEMENT_MEDIC_BRONZE_ID";
	public const string achievement_trainer_gold = "GPG_INTERNAL_ACHIEVEMENT_TRAINER_GOLD_ID";
	public const string leaderboard_maximum_score = "GPG_INTERNAL_LEADERBOARD_MAXIMUM_SCORE_ID";
	public const string achievement_bounty_hunter_silver = "GPG_INTERNAL_ACHIEVEMENT_BOUNTY_HUNTER_SILVER_ID";
	public const string achievement_almighty_runner_silver = "GPG_INTERNAL_ACHIEVEMENT_ALMIGHTY_RUNNER_SILVER_ID";
	public const string achievement_training_gold = "GPG_INTERNAL_ACHIEVEMENT_TRAINING_GOLD_ID";
	public const string achievement_football_player_bronze = "GPG_INTERNAL_ACHIEVEMENT_FOOTBALL_PLAYER_BRONZE_ID";
	public const string achievement_referee_gold = "GPG_INTERNAL_ACHIEVEMENT_REFEREE_GOLD_ID";
	public const string achievement_training_bronze = "GPG_INTERNAL_ACHIEVEMENT_TRAINING_BRONZE_ID";
	public const string achievement_high_jumper_silver = "GPG_INTERNAL_ACHIEVEMENT_HIGH_JUMPER_SILVER_ID";
	public const string achievement_mission_master_bronze = "GPG_INTERNAL_ACHIEVEMENT_MISSION_MASTER_BRONZE_ID";
	public const string achievement_fan_silver = "GPG_INTERNAL_ACHIEVEMENT_FAN_SILVER_ID";
	public const string achievement_enter_the_match_silver = "GPG_INTERNAL_ACHIEVEMENT_ENTER_THE_MATCH_SILVER_ID";
	public const string achievement_medic_gold = "GPG_INTERNAL_ACHIEVEMENT_MEDIC_GOLD_ID";
	public const string achievement_team_builder_silver = "GPG_INTERNAL_ACHIEVEMENT_TEAM_BUILDER_SILVER_ID";
	public const string achievement_trainer_silver = "GPG_INTERNAL_ACHIEVEMENT_TRAINER_SILVER_ID";
	public const string achievement_bounty_hunter_gold = "GPG_INTERNAL_ACHIEVEMENT_BOUNTY_HUNTER_GOLD_ID";
	public const string achievement_bounty_hunter_bronze = "GPG_INTERNAL_ACHIEVEMENT_BOUNTY_HUNTER_BRONZE_ID";
	public const string achievement_almighty_runner_bronze = "GPG_INTERNAL_ACHIEVEMENT_ALMIGHTY_RUNNER_BRONZE_ID";
	public const string achievement_almighty_runner_gold = "GPG_INTERNAL_ACHIEVEMENT_ALMIGHTY_RUNNER_GOLD_ID";
	public const string achievement_mission_master_gold = "GPG_INTERNAL_ACHIEVEMENT_MISSION_MASTER_GOLD_ID";
	public const string achievement_fan_gold = "GPG_INTERNAL_ACHIEVEMENT_FAN_GOLD_ID";
	public const string achievement_high_jumper_gold = "GPG_INTERNAL_ACHIEVEMENT_HIGH_JUMPER_GOLD_ID";
	public const string achievement_training_silver = "GPG_INTERNAL_ACHIEVEMENT_TRAINING_SILVER_ID";
	public const string achievement_high_jumper_bronze = "GPG_INTERNAL_ACHIEVEMENT_HIGH_JUMPER_BRONZE_ID";
	public const string achievement_coin_counter_silver = "GPG_INTERNAL_ACHIEVEMENT_COIN_COUNTER_SILVER_ID";
	public const string achievement_invulnerable_runner_silver = "GPG_INTERNAL_ACHIEVEMENT_INVULNERABLE_RUNNER_SILVER_ID";
	public const string achievement_fan_bronze = "GPG_INTERNAL_ACHIEVEMENT_FAN_BRONZE_ID";
}
