/*
 * Declares shared game constants, the enumerations that name currencies, element kinds, level
 * fields, music, narration lines, power-ups, spawn effects and sound clips, and a value struct
 * holding one level's progress.
 */
using UnityEngine;

public static class Constants
{
	public const int m_PlayerCount = 4;
	public const int m_PowerUpCount = 2;
	public const int m_CollectionCount = 5;
	public const int m_CollectionItemCount = 4;
	/// <summary>
	/// In seconds. GUIColliderAsButton.OnMouseUp compares press length against it to tell a click
	/// from a plain release.
	/// </summary>
	public const float m_ButtonClickThreshold = 0.1f;
	public const int m_LevelCount = 100;
}

public enum CurrencyTypes
{
	Gold,
	Smiles,
	Hats,
	Hearts,
	Diamonds
}

public enum GameElementType
{
	Currency,
	Item,
	State
}



/// <summary>
/// The three members match the first three fields of LevelStatus. There is no member for
/// m_MaxCoinCount.
/// </summary>
public enum LevelParameters
{
	Locked,
	Finished,
	StarCount
}

public enum MusicClips
{
	MenuMusic,
	GameMusic,
	SurprizeMusic,
	FinishMusic,
	FailedMusic,
	LobbyMusic,
}

/// <summary>
/// Each name also appears in SoundClips with a character prefix, sometimes with numbered variants
/// such as Alice_LevelStart1.
/// </summary>
public enum Narrations
{
	LevelStart,
	GotStuck,
	GotHit,
	Falling,
	PlayOnUsed,
	CharacterSelected,
	SpecialAnimation,
	LevelWin,
	Rabbit_LevelWin,
	Rabbit_RunsAway
}

public enum PowerUps
{
	Magnet,
	Fly,
	Frenzy,
	Size,
	Multiplier,
	Speed
}

public enum PrefabEffect
{
	Default,
	SmokeOut,
	Respawn,
	Collectable,
	Resurrection,
	Stars
};

/// <summary>
/// Members take their position as an integer value starting at 0. Inserting or reordering a member
/// shifts the number of every later member, which matters wherever these values are stored or used
/// as indices.
/// </summary>
public enum SoundClips
{
	ButtonClick,
	ButtonClose,
	DialogOpen,
	FinishStar1,
	FinishStar2,
	FinishStar3,
	PlayerCollect,
	PlayerGetHit,
	PlayerKillEnemy,
	PlayerJump,
	PlayerLand,
	EnemyFlyIdle,
	PlaterStep1,
	PlaterStep2,
	PlaterStep3,
	PlaterStep4,
	PlaterStep5,
	PlaterStep6,
	PlaterStep7,
	PlaterStep8,
	PlayerPickUp,
	SurprizeAward,
	SurprizeEnter,
	SurprizeTap,
	HeartBreak,
	JumpMushroomCake,
	KillEnemyDoubleSize,
	KillEnemyOuch1,
	KillEnemyOuch2,
	KillEnemyOuch3,
	KillEnemyOuch4,
	KillEnemyShield,
	LandFromJump,
	Slide,
	WoodenBridge1,
	WoodenBridge2,
	DoubleCoinSound,
	DoubleCoinCollectPowerup,
	DoubleSizePowerUp,
	MagnetPowerUp,
	MagnetLoop,
	ShieldPowerUp,
	PlayerBigStep1,
	PlayerBigStep2,
	FlyLoop,
	FlyPickUp,
	FlyStart,
	ShieldLoop,
	FlyEnd,
	CoinsBarRising,
	DailyRewardClaim,

	/// <summary>
	/// Each character has its own block of voice lines. The variant counts differ, for example
	/// Hatter has three GotStuck clips while the others have two.
	/// </summary>
	Alice_LevelStart,
	Alice_LevelStart1,
	Alice_LevelStart2,
	Alice_GotStuck,
	Alice_GotStuck1,
	Alice_GotHit,
	Alice_Falling,
	Alice_PlayOnUsed,
	Alice_PlayOnUsed1,
	Alice_CharacterSelected,
	Alice_CharacterSelected1,
	Alice_SpecialAnimation,
	Alice_LevelWin,
	Alice_LevelWin1,
	Alice_LevelWin2,
	Cat_LevelStart,
	Cat_LevelStart1,
	Cat_LevelStart2,
	Cat_GotStuck,
	Cat_GotStuck1,
	Cat_GotHit,
	Cat_Falling,
	Cat_PlayOnUsed,
	Cat_PlayOnUsed1,
	Cat_CharacterSelected,
	Cat_CharacterSelected1,
	Cat_SpecialAnimation,
	Cat_LevelWin,
	Cat_LevelWin1,
	Cat_LevelWin2,
	Queen_LevelStart,
	Queen_LevelStart1,
	Queen_LevelStart2,
	Queen_GotStuck,
	Queen_GotStuck1,
	Queen_GotHit,
	Queen_Falling,
	Queen_PlayOnUsed,
	Queen_PlayOnUsed1,
	Queen_CharacterSelected,
	Queen_CharacterSelected1,
	Queen_SpecialAnimation,
	Queen_LevelWin,
	Queen_LevelWin1,
	Queen_LevelWin2,
	Hatter_LevelStart,
	Hatter_LevelStart1,
	Hatter_LevelStart2,
	Hatter_GotStuck,
	Hatter_GotStuck1,
	Hatter_GotStuck2,
	Hatter_GotHit,
	Hatter_Falling,
	Hatter_PlayOnUsed,
	Hatter_PlayOnUsed1,
	Hatter_CharacterSelected,
	Hatter_CharacterSelected1,
	Hatter_SpecialAnimation,
	Hatter_LevelWin,
	Hatter_LevelWin1,
	Hatter_LevelWin2,

	Rabbit_LevelWin1,
	Rabbit_LevelWin2,
	Rabbit_RunsAway,
	Rabbit_RunsAway1,
	Rabbit_RunsAway2,

	Fantastic,
	WellDone,
	Nice,
	Wow,
	FinishApplause,
	IntroSounds,
	IntroEnd,
	BearTrapClose,
	BearTrapPlace,
	Stunned,
	BubbleUp,
	FlyPowerUpEnd,
	FlyPowerUpMiddleLoop,
	FlyPowerUpStart,
	Magnet,
	PunchBox,
	RollingBoulder,
	SpeedUp,
	Alice_Fall,
	Cat_Fall,
	Hatter_Fall,
	Queen_Fall,
	First,
	Second,
	Third,
	Fourth,
	FirstFinish,
	SecondFinish,
	ThirdFinish,
	FourthFinish,
	Ready,
	Set,
	Go,
	YouWin,

	CloseOne,
	GoodGo,
	GoodTry,
	PhotoFinish,

	Ooch,
	Oooh,
	Oops
}

/// <summary>
/// This is a struct, so every copy is independent. Changing a field on a copy read from an array or
/// list element does not update the stored entry until the copy is written back.
/// </summary>
public struct LevelStatus
{
	public bool m_Locked;
	public bool m_Finished;
	public int m_StarCount;
	public int m_MaxCoinCount;
}
