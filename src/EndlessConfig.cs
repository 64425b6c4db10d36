/// <summary>
/// 无尽模式数值配置
/// </summary>
public class EndlessConfig {
    
    /// <summary>
    /// Fuel and score values for endless mode collisions and distance.
    /// </summary>
    public const float PropCollisionFuelLoss = 5;

    /// <summary>
    /// 无尽模式车正面碰撞扣除的油量
    /// </summary>
    public const float CarFrontCollisionFuelLoss = 1;

    /// <summary>
    /// 无尽模式车侧面碰撞扣除的油量
    /// </summary>
    public const float CarTowardCollisionFuelLoss = 10;

    /// <summary>
    /// 无尽模式车背对面碰撞扣除的油量
    /// </summary>
    public const float CarBackCollisionFuelLoss = 0;

    
    /// <summary>
    /// 无尽模式车侧向碰撞扣除的油量
    /// </summary>
    public const float CarLateralCollisionFuelLoss = 2;

    /// <summary>
    /// 距离消耗油量
    /// </summary>
    public const float MeterFuelLoss = 0.008f;

    /// <summary>
    /// 无尽模式车辆正面碰撞分数
    /// </summary>
    public const int FrontCollisionScore = 1000;

    /// <summary>
    /// 无尽模式车辆侧面碰撞分数
    /// </summary>
    public const int TowardCollisionScore = 5000;

    /// <summary>
    /// 无尽模式车辆背遭碰撞分数
    /// </summary>
    public const int BackCollisionScore = 0;

    /// <summary>
    /// 无尽模式车辆侧向碰撞分数
    /// </summary>
    public const int LateralCollisionScore = 800;


    /// <summary>
    /// 无尽模式车辆收集金币关卡分数
    /// </summary>
    public const int CoinCollectScore = 0;

    /// <summary>
    /// 无尽模式车辆收集分数关卡分数
    /// </summary>
	public const int ScoreCollectScoreLow = 50;
    /// <summary>
    /// 无尽模式车辆收集分数关卡分数
    /// </summary>
	public const int ScoreCollectScoreMiddle = 80;
    /// <summary>
    /// 无尽模式车辆收集分数关卡分数
    /// </summary>
    public const int ScoreCollectScoreHigh = 150;

    /// <summary>
    /// 无尽模式敌车正面出现数量
    /// </summary>
    public const int EndlessEnemyCarFrontCount = 20;

    /// <summary>
    /// 无尽模式敌车编程前方的绝对偏移
    /// </summary>
    public const float EndlessEnemyCarFrontOffsetMeter = 300;

    /// <summary>
    /// Negative because it is measured behind the player.
    /// </summary>
    public const float EndlessEnemyCarBackOffsetMeter = -50;

    public const float PropCarLengthOffsetForBackCollision = 0;
}
