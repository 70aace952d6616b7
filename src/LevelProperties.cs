[System.Serializable]
public class LevelProperties
{
    public int _collectiblesCount;
    public int _maxDeath;//Deaths at which the death score is zero
    public float _wantedTime;
    public int _steamAchievementID;
}
