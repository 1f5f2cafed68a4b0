/*
 * Runs the race flow of the dummy server: story mission races, VS battles against story mission
 * NPCs, and the mission list with clear states. ReadyRace stores the pending race in shared fields
 * (raceMission, raceId, raceStarted, raceStory). StartRace and EndRace then check the request's id
 * against those fields. EndRace clears raceMission, so each readied race pays out at most once. VS
 * battles reuse StoryMissionsReady and then set raceStory to false, which makes EndRace update the
 * winning streak instead of the tutorial phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvoDex.Protocol;
using R = JalvoDex.JsonSchema.Response;
using Db = BsConnectionDummyServiceDatabase;

// ダミーサーバーのレース: ストーリーミッションの残り、VSバトル (相手はストーリーミッションのNPC)、汎用レース
public partial class BsConnectionDummyService
{
	// StoryMissionsReady の続き: レースを覚え、レース情報を埋める
	void ReadyRace(GARRIREXRacing.NextRaceParameter next, Db.StoryMissionMissionRecord mission, bool tutorial)
	{
		raceMission = mission;
		// The same new id goes to the field and to the client, so StartRace and EndRace refuse an
		// id left over from an earlier ready.
		raceId = next.raceId = db.NewId().ToString();
		raceStarted = false;
		// RaceReady sets this back to false after the shared preparation, which marks the race as
		// a VS battle.
		raceStory = true;
		next.story = new GARRIREXRacing.NextRaceParameter.Story { isTutorial = tutorial, bossFlag = mission.boss_flag };
		next.scenarioId = mission.scenario_id;
		next.player.name = U.name;
		next.player.level = U.level;
		var avatar = Array.Find(db.masterAvatars, a => a.avatar_id == U.avatarId);
		next.player.avatarIconPath = avatar != null ? avatar.icon_path : string.Empty;
		next.enemy.avatarIconPath = mission.avatar_id;
		next.unlockNitro = true;
		// 究極ドリフトの確率: レースパラメータのマスターから (プレイヤー id 1, 敵 id 5)
		next.player.driftUltimateProbability = Array.Find(db.mstRaceTable, r => r.id == 1).drift_ultimate_probability;
		next.enemy.driftUltimateProbability = Array.Find(db.mstRaceTable, r => r.id == 5).drift_ultimate_probability;
	}

	AsyncRequestError StartRace(string id)
	{
		// A race can start only once per ready, and only with the id that ready issued.
		if (raceMission == null || raceStarted || id != raceId)
		{
			return Refused;
		}
		raceStarted = true;
		return Ok;
	}

	// 走ったのが今挑戦中のストーリーミッションか (勝てば進む)
	bool IsCurrentStoryRace(string id)
	{
		// All three of world, stage and mission number must equal the stored last story position.
		return raceStory && id == raceId && raceMission.world_id == U.lastStoryMissionWorld
			&& raceMission.stage_id == U.lastStoryMissionStage && raceMission.mission_id == U.lastStoryMissionMissionCount;
	}

	// レース結果: 勝てば経験値とコイン。経験値がたまればレベルアップしてガソリン満タン。ゴーストはコースごとに最後のものを覚える
	AsyncRequestError EndRace(string id, bool isWin, string ghost, out Dictionary<string, object> raw)
	{
		raw = null;
		// raceStarted is not checked here, so a readied race can report a result without a start
		// call.
		if (raceMission == null || id != raceId)
		{
			return Refused;
		}
		var mission = raceMission;
		// Clearing the mission makes any later result or start for this id return Refused, so
		// rewards are granted once.
		raceMission = null;
		if (!string.IsNullOrEmpty(ghost))
		{
			U.ghosts[mission.course_id] = ghost;
		}
		var result = new R.RaceResult { is_win = isWin, use_gasoline = mission.use_gasoline, presents = new R.RaceResult.Presents[0] };
		if (isWin)
		{
			result.race_reward = mission.get_coin;
			result.get_xp = mission.get_xp;
			U.coin += mission.get_coin;
			U.xp += mission.get_xp;
		}
		// Each level needs level × xp_per_level, so one large gain can raise several levels.
		// Example: level 2, xp_per_level 100, xp 450. The loop takes 200 and reaches level 3 with
		// xp 250, then stops because 250 < 300.
		while (U.xp >= U.level * S.xp_per_level)
		{
			U.xp -= U.level * S.xp_per_level;
			U.level++;
			// Math.Max fills gasoline up to the maximum but never lowers an amount already above
			// it.
			U.gasoline = Math.Max(U.gasoline, U.gasolineMax);
			result.level_up = true;
		}
		if (raceStory)
		{
			result.story_mission = new R.RaceResult.StoryMission { is_tutorial = mission.world_id == 0 };
			// チュートリアルレースの結果でフェーズ 30 (このクライアントは api/tutorial/race_end を呼ばない)
			if (mission.world_id == 0) TutorialPhase(30);
		}
		else
		{
			// Only VS battles reach this branch: a win adds one to the streak and a loss resets it
			// to 0.
			U.winningStreak = isWin ? U.winningStreak + 1 : 0;
		}
		result.level = U.level;
		result.now_gasoline = U.gasoline;
		result.max_gasoline = U.gasolineMax;
		raw = Db.Copy<Dictionary<string, object>>(result);
		Sync(null);
		return Ok;
	}

	// 0 クリア済み, 1 挑戦中, 2 ロック
	int ClearStatus(Db.StoryMissionMissionRecord m)
	{
		// Compares world first, then stage, then mission number against the last position.
		// Example: with the last position at (1,2,3), mission (1,2,1) gives -2, which becomes
		// status 0. Mission (1,2,3) gives 1. Mission (2,0,0) gives status 2.
		var d = m.world_id != U.lastStoryMissionWorld ? m.world_id - U.lastStoryMissionWorld
			: m.stage_id != U.lastStoryMissionStage ? m.stage_id - U.lastStoryMissionStage
			: m.mission_id - U.lastStoryMissionMissionCount;
		return Math.Sign(d) + 1;
	}

	// api/story_missions/get_missions_info
	void IBsConnectionService.StoryMissionsGetMissionsInfo(GetStoryMissionMissionsInfo.Request req, AsyncCallback<GetStoryMissionMissionsInfo.Response> callback)
	{
		var res = new GetStoryMissionMissionsInfo.Response();
		var key = new Db.StoryMissionStageRecord.Key { world_id = req.world_id, stage_id = req.stage_id };
		// An unknown stage gets an empty response with Refused.
		if (!db.masterStoryMissionStage.ContainsKey(key))
		{
			Answer(callback, res, Refused);
			return;
		}
		var missions = FindStoryMissionMissionRecords(key).Select(m => new { m.mission_id, m.course_id, m.npc_car_id, m.npc_name_id, m.avatar_id, m.use_gasoline, m.get_xp, m.get_coin, m.boss_flag, clear_status = ClearStatus(m) });
		res.raw = new { world_id = req.world_id, stage_id = req.stage_id, db.masterStoryMissionStage[key].title_key, missions };
		Answer(callback, res, Ok);
	}

	static string RivalId(Db.StoryMissionMissionRecord m)
	{
		// Example: world 1, stage 2, mission 3 gives "npc-1-2-3". RaceReady finds the opponent by
		// rebuilding this string for each mission.
		return "npc-" + m.world_id + "-" + m.stage_id + "-" + m.mission_id;
	}

	// api/vs_battles/select: 相手は挑戦中のステージのNPC
	void IBsConnectionService.VsBattleSelect(VsBattleSelect.Request req, AsyncCallback<VsBattleSelect.Response> callback)
	{
		// The opponents are every mission of the stage at the player's last story position.
		var key = new Db.StoryMissionStageRecord.Key { world_id = U.lastStoryMissionWorld, stage_id = U.lastStoryMissionStage };
		var opponents = FindStoryMissionMissionRecords(key).Select(m => new R.VsBattleSelect.Opponent {
			user_id = RivalId(m), name = m.npc_name_id, level = m.ai_level, use_gasoline = m.use_gasoline, get_xp = m.get_xp, get_coin = m.get_coin,
			car = new R.VsBattleSelect.Opponent.Car { name_id = db.masterCarTable[m.npc_car_id].car_name_id, icon_path = db.masterCarTable[m.npc_car_id].icon_path, rarity = db.masterCarTable[m.npc_car_id].rarity.ToString() },
		});
		Answer(callback, new VsBattleSelect.Response { raw = new R.VsBattleSelect { winning_streak = U.winningStreak, opponents = opponents.ToArray() } }, Ok);
	}

	// api/<apiName>: parameters の user_id の相手 (VsBattleSelect の相手) と走る。準備はストーリーミッションと同じ。
	// そのコースのゴーストがあれば相手はそれを再生する (なければ AI)
	void IBsConnectionService.RaceReady(RaceReady.Request req, AsyncCallback<RaceReady.Response> callback)
	{
		var res = new RaceReady.Response();
		object userId = null;
		// The user_id is matched with string Equals, so a missing dictionary, a missing key or a
		// non-matching value all lead to Refused.
		var rival = req.parameters != null && req.parameters.TryGetValue("user_id", out userId) ? db.masterStoryMissionMission.Values.FirstOrDefault(m => RivalId(m).Equals(userId)) : null;
		if (rival == null)
		{
			Answer(callback, res, Refused);
			return;
		}
		var ready = new StoryMissionReady.Request { world_id = rival.world_id, stage_id = rival.stage_id, mission_id = rival.mission_id };
		((IBsConnectionService)this).StoryMissionsReady(ready, (r, err) => { res.status = r.status; res.gasoline = r.gasoline; res.nextRaceParameter = r.nextRaceParameter; });
		if (res.nextRaceParameter != null)
		{
			// Dropping the story and scenario data makes the client run this as a plain race.
			res.nextRaceParameter.story = null;
			res.nextRaceParameter.scenarioId = null;
			raceStory = false;
			string ghost;
			// The ghost is looked up by the parameters' stageId, while EndRace stores ghosts under
			// the mission's course_id.
			if (U.ghosts.TryGetValue(res.nextRaceParameter.stageId, out ghost))
			{
				res.nextRaceParameter.enemy.ghostData = ghost;
			}
		}
		Answer(callback, res, Ok);
	}

	// api/<apiName>
	void IBsConnectionService.RaceStart(RaceStart.Request req, AsyncCallback<RaceStart.Response> callback)
	{
		Answer(callback, new RaceStart.Response(), StartRace(req.raceId));
	}

	// api/<apiName>
	void IBsConnectionService.RaceResult(RaceResult.Request req, AsyncCallback<RaceResult.Response> callback)
	{
		var res = new RaceResult.Response();
		// EndRace fills res.raw through the out parameter before Answer is called.
		Answer(callback, res, EndRace(req.race_id, req.is_win, req.ghost_data, out res.raw));
	}
}
