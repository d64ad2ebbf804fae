/*
 * Static event hub whose public delegate fields let gameplay, UI and network code invoke each
 * other without holding references. The static constructor adds an empty handler to most fields so
 * they can be invoked without a null check. actionHideAllMenus, actionToggleESCMenu,
 * actionCloseESCMenu, actionShowLoadingThen, onJumpStartedEvent, onConsumeItem, onPlayerChat,
 * actionShowTutorialScreen and actionSetNextTutorialScreen get none. They stay null until
 * something subscribes, so invoking them needs a subscriber first. The fields are public, so
 * assigning with = would drop every other subscriber; listeners should use += and -=.
 */
using ConcGame;
using UnityEngine;

public static class GameEventManager
{
	/// <summary>
	/// Runs once, before the first access to any member. Because each field here starts with one
	/// placeholder, removing every real subscriber still leaves it non-null.
	/// </summary>
	static GameEventManager()
	{
		GameEventManager.onSettingsChangeSensitivty += delegate()
		{
		};
		GameEventManager.onSettingsChangeMusicVolume += delegate()
		{
		};
		GameEventManager.onSettingsChangeSoundVolume += delegate()
		{
		};
		GameEventManager.actionReturnToMainMenu += delegate()
		{
		};
		GameEventManager.actionSelectSkill += delegate()
		{
		};
		GameEventManager.onSelectSkillType += delegate()
		{
		};
		GameEventManager.acionStopSimulatorPlayback += delegate()
		{
		};
		// Subscribers get both the message and an EmptyMessage callback; when or whether that
		// callback runs is up to the subscriber.
		GameEventManager.actionShowJumpCompleteOverlay += delegate(string msg, GameEventManager.EmptyMessage callback)
		{
		};
		GameEventManager.actionDisablePlayerInput += delegate()
		{
		};
		GameEventManager.actionEnablePlayerInput += delegate()
		{
		};
		GameEventManager.onMapCompletedEvent += delegate(CPMPlayer ply)
		{
		};
		GameEventManager.onMapLoadingEvent += delegate()
		{
		};
		GameEventManager.onMapLoadedEvent += delegate()
		{
		};
		GameEventManager.onMapPostLoadedEvent += delegate()
		{
		};
		GameEventManager.actionTeleportToJump += delegate(CPMPlayer ply, int jump)
		{
		};
		GameEventManager.actionCompleteJump += delegate(CPMPlayer ply)
		{
		};
		GameEventManager.actionTeleportToHUB += delegate(CPMPlayer ply)
		{
		};
		GameEventManager.actionFailJump += delegate(CPMPlayer ply)
		{
		};
		// Arguments arrive in the order of OnJumpCompletedEvent: player, jump index, fail count,
		// time, number, skill type.
		GameEventManager.onJumpCompletedEvent += delegate(CPMPlayer ply, int jump, int fails, float time, int number, MapSkillType skillType)
		{
		};
		GameEventManager.onSetConcsEvent += delegate(CPMPlayer ply, int amount)
		{
		};
		GameEventManager.onSetRocketsEvent += delegate(CPMPlayer ply, int amount)
		{
		};
		GameEventManager.actionSetHUDVisible += delegate(bool on)
		{
		};
		GameEventManager.onPlayerJump += delegate()
		{
		};
		GameEventManager.onPlayerPrimeConc += delegate()
		{
		};
		GameEventManager.onPlayerReleaseConc += delegate()
		{
		};
		GameEventManager.onPlayerShootRocket += delegate()
		{
		};
		GameEventManager.actionSetPlayerFrozen += delegate(bool on)
		{
		};
		GameEventManager.actionSimulatorSaveRecording += delegate(string file)
		{
		};
		GameEventManager.onSimulatorReplaySaved += delegate(string file)
		{
		};
		GameEventManager.actionSimulatorStartRecord += delegate()
		{
		};
	}

	public static GameEventManager.EmptyMessage onSettingsChangeSensitivty;

	public static GameEventManager.EmptyMessage onSettingsChangeMusicVolume;

	public static GameEventManager.EmptyMessage onSettingsChangeSoundVolume;

	public static GameEventManager.EmptyMessage actionReturnToMainMenu;

	public static GameEventManager.EmptyMessage actionHideAllMenus;

	public static GameEventManager.EmptyMessage actionSelectSkill;

	public static GameEventManager.EmptyMessage onSelectSkillType;

	public static GameEventManager.JumpOverlayCallback actionShowJumpCompleteOverlay;

	public static GameEventManager.EmptyMessage acionStopSimulatorPlayback;

	public static GameEventManager.EmptyMessage actionToggleESCMenu;

	public static GameEventManager.EmptyMessage actionCloseESCMenu;

	public static GameEventManager.EmptyMessage actionDisablePlayerInput;

	public static GameEventManager.EmptyMessage actionEnablePlayerInput;

	public static GameEventManager.EmptyMessage onMapLoadingEvent;

	/// <summary>
	/// Takes an EmptyMessage callback as its argument and has no placeholder handler, so it is null
	/// until a subscriber is added.
	/// </summary>
	public static GameEventManager.SimpleCallback actionShowLoadingThen;

	public static GameEventManager.EmptyMessage onMapLoadedEvent;

	public static GameEventManager.EmptyMessage onMapPostLoadedEvent;

	public static GameEventManager.PlayerJumpMessage actionTeleportToJump;

	public static GameEventManager.PlayerMessage actionCompleteJump;

	public static GameEventManager.PlayerMessage actionTeleportToHUB;

	public static GameEventManager.PlayerMessage actionFailJump;

	public static GameEventManager.EmptyMessage onJumpStartedEvent;

	public static GameEventManager.OnJumpCompletedEvent onJumpCompletedEvent;

	public static GameEventManager.PlayerMessage onMapCompletedEvent;

	public static GameEventManager.EmptyMessage onConsumeItem;

	/// <summary>
	/// Carries the player and the new total, not a change; RocketLauncher passes its full remaining
	/// count each time.
	/// </summary>
	public static GameEventManager.PlayerAmountMessage onSetConcsEvent;

	public static GameEventManager.PlayerAmountMessage onSetRocketsEvent;

	public static GameEventManager.BoolMessage actionSetHUDVisible;

	public static GameEventManager.EmptyMessage onPlayerJump;

	public static GameEventManager.EmptyMessage onPlayerPrimeConc;

	public static GameEventManager.EmptyMessage onPlayerReleaseConc;

	public static GameEventManager.EmptyMessage onPlayerShootRocket;

	public static GameEventManager.BoolMessage actionSetPlayerFrozen;

	public static GameEventManager.StringMessage actionSimulatorSaveRecording;

	public static GameEventManager.StringMessage onSimulatorReplaySaved;

	public static GameEventManager.EmptyMessage actionSimulatorStartRecord;

	/// <summary>
	/// The player is passed as a string here, unlike the CPMPlayer-typed delegates.
	/// </summary>
	public static GameEventManager.ChatEvent onPlayerChat;

	public static GameEventManager.StringMessage actionShowTutorialScreen;

	public static GameEventManager.StringMessage actionSetNextTutorialScreen;

	public delegate void IntMessage(int number);

	public delegate void EmptyMessage();

	public delegate void BoolMessage(bool on);

	public delegate void StringMessage(string msg);

	public delegate void PlayerMessage(CPMPlayer ply);

	public delegate void PlayerAmountMessage(CPMPlayer ply, int amount);

	public delegate void PlayerJumpMessage(CPMPlayer ply, int jump);

	public delegate void OnJumpCompletedEvent(CPMPlayer ply, int jump, int fails, float time, int number, MapSkillType skillType);

	public delegate void ChatEvent(string ply, string text);

	/// <summary>
	/// Used for events that hand the subscriber a callback alongside a message.
	/// </summary>
	public delegate void JumpOverlayCallback(string msg, GameEventManager.EmptyMessage callback);

	/// <summary>
	/// Used for events whose only argument is a callback.
	/// </summary>
	public delegate void SimpleCallback(GameEventManager.EmptyMessage callback);
}
