/// <summary>
/// Declares the enums that tag unit animation, movement and AI state, mission and fight outcomes,
/// effects, sounds, UI panels, store products and networking options, plus an interface with one
/// parameterless event. Most members take implicit values counted up from zero in declaration
/// order, so inserting or reordering a member changes the integer of every member after it. A few
/// enums set explicit values instead. Where they do, the integers carry meaning that a cast to or
/// from int depends on.
/// </summary>
public enum AnimState
{
	/// <summary>
	/// The values 0 to 4 are written out and match the implicit ones, so each name keeps its
	/// integer even if the lines are reordered.
	/// </summary>
	stand = 0,
	run = 1,
	ready = 2,
	readyReverse = 3,
	fire = 4
}
public enum MissionStateType
{
    /// <summary>
    /// 关卡未开放
    /// </summary>
    Close,
    /// <summary>
    /// 关卡开放
    /// </summary>
    Open,
    /// <summary>
    /// 关卡完成
    /// </summary>
    Completed
}
public enum WaitState
{
    None,
    Wait,
    Cancel,
    BeWait,
    BeCancel,
}

public enum FaceAxis
{
    XZ,XY
}
public enum CostType
{
	GOLD,SILVER
}

public enum MoveState
{
    Normal,
    RightAvoid,
    LeftBack,
    LeftAvoid,
    RightBack,
    TurningRight,
    MovingRight,
    TurningLeft,
    MovingLeft,
    Waiting
}
public enum UnitState
{
    Idle,
    Move,
    Attack,
    Die
}
public enum HealbarSize
{
    S,M,XL
}

/// <summary>
/// 目标点类型 
/// Random随机 origin基地
/// </summary>
public enum InitPointType
{
    Random,
    Origin,
}

/// <summary>
/// 留下尸体
/// </summary>
public enum DestroyType
{
	Killed,
	Retired
}
public enum GameMode
{
	Normal,//正常模式
    BuildCointLimit, //限制造价模式
    FightForFlag //争夺旗帜模式
}
public enum MissionType
{
    Normal,
    Endless,
    ResourceLimit,
    TimeLimit,
    Tutorial,
    Online,
}
public enum ShootType
{
    StandShoot,
    SquatShoot,
}
public enum GameResultType
{
    /// <summary>
    /// BigWin comes before NormalWin and SmallWin, so the integer does not rise with the size of
    /// the win: Lose 0, Planish 1, BigWin 2, NormalWin 3, SmallWin 4.
    /// </summary>
    Lose,Planish,BigWin,NormalWin,SmallWin
}
public enum ArrowType
{
    MarchArrow,
    MixMarchAttackStraight,
    MixMarchAttackCurv,
    AttackStraightArrow,
    AttackCurveArrow,
}
public enum MapLength
{
    Normal,Long,VeryLong
}
public enum ExplosionType
{
    BZA,
    FSA,
    BZC,    //更大弹药库
    BZD,    //更大物资补给站
    BZSUPERGUN,
    BZSUPERBOMB,                //超级炸弹
    BZLITTLEBOMB,               //小炸弹
    BZE,                        //更大坦克工厂
    BZB,                        //更大兵营
    GUNFIRE,
    MARKSMOKE,                  //印记烟花,老虎队徽标
    BLOOD,                      //血液
    HOLE,
    SANDBAG,
}
/// <summary>
/// 武器开火音效
/// </summary>
public enum SoundType
{
    fire,
    die,
    expl,
    bomb,
    come,
    build
}

public enum BulletType
{
    SmallStraight, //小直线弹
    BigStraight, //大直线弹
    BigCurve,   //大曲线弹
    MiddleStraight, //中型直线
    MiddleCurve,    //中型曲线
}
/// <summary>
/// 目标追踪模式
/// </summary>
public enum BulletFoward
{
    Target, //向目标飞去
    Hor,    //水平方向最大射程
    Ver,    //垂直方向最大射程
}

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }
public enum RoomStatus
{
    Match,Wait
}
public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER,
}

public enum Country
{
    NONE,
    USA,
    UK,
    DE,
    RUS,
    
}
public enum CoinType
{
    Gold,Silver
}
public enum ExchangePack
{
    SilverPack1,SilverPack2,SilverPack3
}
public enum TechnologyType
{
    HP1,        //生命值增加1%
    ARMOR,        //装甲值增加1%
    ATK1,       //武器攻击值增加1%
    AVOID,     //闪避增加1%
    CRI1,       //爆击增幅
    ADDPLANE,   //大鹅支援
    SPEED,      //速度增以
    ATKRANGE,   //攻击范围增加1%
    SWEEPMINE,  //清除雷场1
    MEDIC,      //刷医生
    WATCHER,    //刷侦察机
    ATK2SOL,    //对步兵伤害增加1%
    ATK2ARM,    //对装甲伤害增加1%
    ATK2AIR,    //对飞机攻击增加1%
    BUILDTIME,  //生产建造时间减少1%
    BUILDCOST,  //造价降低1%
    ATKSPEED,  //攻击速度增加1%
    HITRANGE,   //命中率增加1%
    BUILDAIRDEF,//高射炮造价减少1%
    BUILDGRODEF,//防空火炮造价减少1%
    EXTRAPRO,   //资源转换率增加1%
    ADDRIFLEMAN,//加步枪兵
    ADDAMMO,    //加弹药专家
    WARNING,    //开启预警机
    REPAIR,     //开启战场维修兵
    
}
//代表1/100的值
public enum TechnologyValueType
{
    Numeric,Percentage
}

public enum PanelID{
    Profile,
    Upgrade,
    Signin,
    ChooseMode,
    Achievement,
    JoinRoom,
    Mission,
    PrepareBattle,
    MoreGold,
    ItemInfo,
    Country,
    TechUpgrade,
    SwitchNation,
    GCPvP,
    NetWaiting,
    Leaderboard,
    CreateRoom,
    WinPoints,
    Shop,
    AskTutorials,
    ConfirmDialog,
    PurchaseSuccess,
    InfoBox,
    BundlePack,
    VSRating,
    Connecting,
    ChangeName,
    Option,
    GainAchievement
}
public enum ObstacleType
{
    Earthbags, //沙袋
    House,     //民房
    TankObstacle,//坦克杀手
    Guardrail,  //防护栏
    SmallTankObstacle,  //坦克陷阱小 (250:30)
}
/// <summary>
/// 联机游戏战斗结果
/// </summary>
public enum OnlineFightResult{
    /// <summary>
    /// Values here run 0 to 3, unlike FightResult. Lose is 0 here but -1 there, and 1 means Planish
    /// here but Win there, so a plain cast between the two enums changes the meaning.
    /// </summary>
    Lose,
    Planish,
    Win,
    Surrender
}
public enum FightResult
{
    /// <summary>
    /// Lose is -1 and Win is 1, so the sign separates a loss from a win. Planish sits at 0, and
    /// Interrupt is 2, which is also positive.
    /// </summary>
    Lose = -1,
    Planish = 0,
    Win = 1,
    Interrupt = 2
}
public enum MovePathType
{
    Added,
    Setted
}
/// <summary>
/// 机器人状态分类 防守 抢夺 攻击 反抢夺 退避（但是不回基地）
/// </summary>
public enum RobotStateType
{
    denfense,
    grab,
    assult,
    strikeBack,
    retreat
}

public enum RobotType
{
    normal,
    defense,
    attack,
}
public enum DeviceModel
{
    Phone,Pad,Unknown
}
public enum UnitDirection
{
    /// <summary>
    /// LEFT and RIGHT are -1 and +1, so the integer carries the side as a sign; INIT is 0, which is
    /// neither side.
    /// </summary>
    INIT = 0,
    LEFT = -1,
    RIGHT = 1
}

/// <summary>
/// 状态机器AI
/// 混合状态 混合移动
/// </summary>
public enum ObjectState
{
    Idle, AutoAttack, AutoTrack, AutoMoveBack, CmdToPosition, CmdToTarget, TrackAttack, MoveAttack, Die, MovingToCamp, GrabingCamp, AttackInCamp,DefenceMove
}

public enum TransitionState { None, BringIn, Dismiss }

/// <summary>
/// 阵营
/// </summary>
public enum BattleSite
{
    Left,Right
}

public enum ExtPropType
{
	CmdExp,
	UnitExp,
	HP,
	ARM,
	ATK,
	PREC,//命中
    /// <summary>
    /// Length equals 6, the number of members declared before it.
    /// </summary>
    Length
}
public enum SubtaskType
{
    WinMission, LostNumber, TimeLimit, KillNumber, ResourceLimit, AchieveWave
}

public enum SpinAxis
{
	X,Y,Z
}

public enum SynPointType
{
    Type1,Type2,Type3,Type4,Type5,Type6
}

public enum TestKKK{ 
	/// <summary>
	/// Each value is a single bit: A is 128, B 2, C 4, D 8, F 1024 and E 2048. No member has the
	/// value 1.
	/// </summary>
	A 	= 1<<7,
	B 	= 1<<1,
	C 	= 1<<2,
	D 	= 1<<3,
	E 	= 1<<11,
	F 	= 1<<10,
	/// <summary>
	/// G has the same value as F, 1 shifted left by 10, which is 1024, so the two names compare
	/// equal.
	/// </summary>
	G 	= 1<<10
}

public enum TechingState
{
    Init,
    Welome,
    CreateSoldier,
    CreateSoldierCompleted,
    MoveToDefense,
    MoveMap,
    CreateWatcher,
    CreateFighterAircraft,
    CreateSoldierAgain,
    CmdRightMove,
    Assult,
    TutorialComplated,
    GotoMainScene
}

public enum IAPProductName
{
    DiamondPack1,
    DiamondPack2,
    DiamondPack3,
    DiamondPack4,
    DiamondPack5,
    BundlePack1,
    BundlePack2,
    BundlePack3,
    CountryUSA,
    CountryDE,
    /// <summary>
    /// Null is an ordinary member with the value 10, not a null reference.
    /// </summary>
    Null
}

public enum Platform
{
	iOS,
	GooglePlay,
	Amazon
}

public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
/// <summary>
/// 军队类别
/// </summary>
public enum ArmyCategory
{
	SOLDIERS,
	ARMOR,
	AIRFORCE
}
/// <summary>
/// Declared internal, so only code in the same assembly can name this type.
/// </summary>
internal enum JoinType
{
    CreateGame,
    JoinGame,
    JoinRandomGame,
    JoinOrCreateOnDemand,
}
public enum CloudServerRegion
{
	EU,
	US,
	Asia,
	Japan
}
public enum HelpIconType
{
    None,
    OneFingerAim,
    OneFingerHoriz,
    TwoFingerHoriz,
    TwoFingerVerti
}
/// <summary>
/// The enum is stored as a byte, so it can hold only 0 to 255; its three members take 0, 1 and 2.
/// </summary>
public enum LogOption : byte
{
    SimpleText,
    RichHtml,
    OnGUI
}
public enum MBPSTATE
{
    EMPTY,
    ISA,
    NOTA
}

public interface Interface1
{
    /// <summary>
    /// Implementers must expose a Started event whose handlers take no arguments and return
    /// nothing, as TestEventHandler defines.
    /// </summary>
    event TestEventHandler Started;
}
