/// <summary>
/// One enemy type. Speed is in vertical units per second, negative as enemies walk down.
/// </summary>
[System.Serializable]
public class EnemyLibraryEnemyStats
{
    public float Speed0;
    public float Speed1;
    public float StartLife;
    public float LifeIncrease;
    public int Damage0;
    public int Damage1;
    public int Reward;
}
